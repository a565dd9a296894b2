/*
 * Drives the Start and Stop dialogs and a whole Unit run against the simulated devices. The tests
 * send a mission to the docked logger, refuse a zero rate, end the mission, and stop with download
 * so that recorded readings reach the saved process. Logger is the first simulated device, whose
 * MissionPeriod and MissionFlags show what the dialogs wrote to it. That state is shared across
 * tests, so checks either look for set flags or compare against an earlier value. StartDialog and
 * StopDialog wait until the device panel reports idle before anything is clicked.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FILEIO;
using MelviRix;
using ProcessControlUnit;
using System.Windows.Forms.DataVisualization.Charting;
using Xunit;

namespace Tests
{
    public class StartStopTests
    {
        /// <summary>
        /// The first simulated device is the docked logger; its mission fields show what the
        /// dialogs sent.
        /// </summary>
        static SimulatedDiskInterface Logger { get { return (SimulatedDiskInterface)SimulatedDevice.All[0]; } }

        /// <summary>
        /// Polls for up to 20 s until the control holds a TSterilDiskInterface panel in STS_IDLE.
        /// On failure the message shows the panel's status and device-type label, or "no panel".
        /// </summary>
        static TSterilDiskInterface WaitIdle(Control pInterface)
        {
            TSterilDiskInterface panel = null;
            Assert.True(UI.Pump(() =>
            {
                panel = pInterface.Controls.OfType<TSterilDiskInterface>().FirstOrDefault();
                return panel != null && panel.GetCurrentStatus() == TSterilDiskInterface.STATUS.STS_IDLE;
            }, 20000), panel == null ? "no panel" : panel.GetCurrentStatus() + " " + UI.Get<Label>(panel, "lDType").Text);
            return panel;
        }

        static Start StartDialog(PROCESS process)
        {
            // Clears PCU_DEVICES so the dialog finds the default simulated devices.
            Environment.SetEnvironmentVariable("PCU_DEVICES", null);
            Start start = new Start(process, true, SECURITY.Security.PROGRAMMODE.PRO, true);
            start.Show();
            TSterilDiskInterface panel = WaitIdle(UI.Get<Panel>(start, "pInterface"));
            // Once the panel is idle, its labels must show the docked logger's type, serial,
            // expiry, battery voltage and a Celsius temperature.
            Assert.Equal("STERILCYLRADIO", UI.Get<Label>(panel, "lDType").Text);
            Assert.Equal("1212345678", UI.Get<Label>(panel, "lDSerial").Text);
            Assert.Equal(new DateTime(2030, 6, 30).ToShortDateString(), UI.Get<Label>(panel, "lDExpiry").Text);
            Assert.Equal("3.00 V", UI.Get<Label>(panel, "lDBattery").Text);
            Assert.EndsWith("°C", UI.Get<Label>(panel, "lDTemperature").Text);
            return start;
        }

        [Fact]
        public void StartSendsTheMissionToTheDockedLogger()
        {
            PROCESS process = new PROCESS();
            Start start = StartDialog(process);
            UI.Get<TextBox>(start, "tbTitle").Text = "Batch 7";
            // Ten seconds in the period fields become a MissionPeriod of 10 on the logger.
            UI.Get<NumericUpDown>(start, "nudSS").Value = 10;
            UI.Get<NumericUpDown>(start, "nud2HH").Value = 1;
            UI.Call(start, "bStart_Click");
            Assert.Equal(DialogResult.OK, start.DialogResult);
            Assert.Equal(10u, Logger.MissionPeriod);
            Assert.NotEqual(0, Logger.MissionFlags & 0x8000);
            // The dialog records the docked logger's id, 4660, as the one to pair with.
            Assert.Equal(4660, start.Paired);
            Assert.Equal("Batch 7", process.Name);
            UI.Dispose(start);
        }

        [Fact]
        public void ZeroRateIsRefusedAndNothingSent()
        {
            Start start = StartDialog(new PROCESS());
            // Logger is shared across tests, so the period from before the click is the baseline
            // rather than a fixed value.
            uint period = Logger.MissionPeriod;
            UI.Get<TextBox>(start, "tbTitle").Text = "Batch 8";
            // No rate is entered, so the click only puts "Transmission Rate Not Valid" on the
            // mission group. The logger's period stays unchanged and the dialog stays open with
            // DialogResult.None.
            UI.Call(start, "bStart_Click");
            Assert.Equal("Transmission Rate Not Valid", UI.Get<ErrorProvider>(start, "epError").GetError(UI.Get<GroupBox>(start, "gbMission")));
            Assert.Equal(period, Logger.MissionPeriod);
            Assert.Equal(DialogResult.None, start.DialogResult);
            UI.Dispose(start);
        }

        static Stop StopDialog(PROCESS process, bool download)
        {
            Environment.SetEnvironmentVariable("PCU_DEVICES", null);
            Stop stop = new Stop(process, true, SECURITY.Security.PROGRAMMODE.PRO, download);
            stop.Show();
            WaitIdle(stop.pInterface);
            // bStop may be disabled just after the panel goes idle, so the test waits up to 3 s
            // for it to become enabled.
            Assert.True(UI.Pump(() => stop.bStop.Enabled, 3000));
            return stop;
        }

        [Fact]
        public void StopEndsTheLoggersMission()
        {
            Stop stop = StopDialog(new PROCESS(), false);
            stop.bStop.PerformClick();
            Assert.Equal(DialogResult.OK, stop.DialogResult);
            Assert.NotEqual(0, Logger.MissionFlags & PeltaVia.MissionFlags.STOPPED);
            UI.Dispose(stop);
        }

        [Fact]
        public void StopWithDownloadTakesTheRecordedReadingsIntoTheSavedProcess()
        {
            // The mission the logger records: one reading every 10 s from 80 s ago.
            DateTime epoch = communication(DateTime.Now.AddSeconds(-80));
            ReceiverTests.Hearing("1212345678 4660 2030-06-30 121.5");
            PCUSetup setup = Unit.Paired(4660);
            // With both options set, stopping the unit ends the logger's mission and downloads its
            // recorded data.
            setup.StopDevices = setup.DownloadRecordedData = true;
            using (Unit unit = new Unit(setup))
            {
                unit.Start("Run 3", 4);
                // Waits until the live process has heard two temperatures through the receiver.
                Assert.True(UI.Pump(() => unit.Process.Temperatures.Count >= 2, 5000));
                // Opens the data window, which the test later reads as the Graph member.
                UI.Call(unit.Pcu, "tsbData_Click");
                // A reading that comes while the window is open has its chart drawn again.
                bool drawn = false;
                UI.Get<Chart>(unit.Get<Data>("Graph"), "chart1").Invalidated += (s, e) => drawn = true;
                int heard = unit.Process.Temperatures.Count;
                // First waits for a newly heard reading, then for the chart's Invalidated event,
                // which shows the open window was redrawn.
                Assert.True(UI.Pump(() => unit.Process.Temperatures.Count > heard, 5000) && UI.Pump(() => drawn, 1000));
                // The Yes answer is queued before tsbStop_Click because the stop path opens a
                // message box that blocks the thread.
                UI.AnswerYes();
                // stop is declared as null first so the lambda can refer to itself. If bStop is
                // not yet enabled when the Stop dialog is found, the lambda registers itself again
                // and retries on a later timer tick.
                Action<Form> stop = null;
                stop = f =>
                {
                    if (((Stop)f).bStop.Enabled)
                        ((Stop)f).bStop.PerformClick();
                    else
                        UI.WhenShown("Stop", stop);
                };
                UI.WhenShown("Stop", stop);
                // Blocks while the modal Stop dialog runs and returns once the timer's click
                // closes it.
                UI.Call(unit.Pcu, "tsbStop_Click");
                Assert.Equal("STOPPED", unit.Status);
                Assert.NotEqual(0, Logger.MissionFlags & PeltaVia.MissionFlags.STOPPED);
                // Eight words recorded; the marker at 5 repeats the reading before it.
                PROCESS saved = PROCESS.Load(Path.Combine(unit.Folder, "Data", "LastProcess.xml"));
                // Each 10 s slot from the epoch must match exactly one saved reading within 2 s,
                // so no slot is missing or doubled.
                for (int i = 0; i < 8; i++)
                    Assert.Single(saved.Temperatures, t => Math.Abs((t.When - epoch.AddSeconds(10 * i)).TotalSeconds) < 2);
                // The saved process holds as many readings as the live one.
                Assert.Equal(unit.Process.Temperatures.Count, saved.Temperatures.Count);
                Data graph = unit.Get<Data>("Graph");
                Assert.True(graph.Visible);
                // The chart's X values are the readings' times as OLE Automation dates, in the
                // same order as the process list.
                Assert.Equal(unit.Process.Temperatures.Select(t => t.When.ToOADate()), UI.Get<Chart>(graph, "chart1").Series[0].Points.Select(p => p.XValue));
                Assert.Equal(unit.Process.Temperatures.Count, UI.Get<DataGridView>(graph, "dgvDataTemperature").Rows.Count);
                graph.Dispose();
            }
        }

        static DateTime communication(DateTime epoch)
        {
            // Connects to the logger over a link from the simulated devices, sets the period and
            // epoch, starts the mission, and then closes the reader port.
            SolnoRel.communication link = Devices.Link();
            PeltaVia.PeltaVia logger = PeltaVia.PeltaVia.GetPeltaVia(link);
            logger.setCommunication(link);
            logger.fastconnect();
            PeltaVia.VelvirexMission mission = logger.getMissionObject();
            mission.period = 10;
            mission.epoch = epoch;
            logger.startMission(mission);
            link.getReaderPort().close();
            return epoch;
        }

        [Fact]
        public void StopWithoutDevicesIsAPlainConfirmation()
        {
            // In LITE mode with no devices, the interface panel is hidden and Stop is enabled at
            // once, so a click simply confirms with OK.
            Stop stop = new Stop(new PROCESS(), false, SECURITY.Security.PROGRAMMODE.LITE, false);
            stop.Show();
            Assert.False(stop.pInterface.Visible);
            Assert.True(stop.bStop.Enabled);
            stop.bStop.PerformClick();
            Assert.Equal(DialogResult.OK, stop.DialogResult);
            UI.Dispose(stop);
        }
    }
}
