using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FILEIO;
using MelviRix;
using ProcessControlUnit;
using Xunit;

namespace Tests
{
    public class StartStopTests
    {
        static SimulatedDiskInterface Logger { get { return (SimulatedDiskInterface)SimulatedDevice.All[0]; } }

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
            Environment.SetEnvironmentVariable("PCU_DEVICES", null);
            Start start = new Start(process, true, SECURITY.Security.PROGRAMMODE.PRO, true);
            start.Show();
            TSterilDiskInterface panel = WaitIdle(UI.Get<Panel>(start, "pInterface"));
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
            UI.Get<NumericUpDown>(start, "nudSS").Value = 10;
            UI.Get<NumericUpDown>(start, "nud2HH").Value = 1;
            UI.Call(start, "bStart_Click");
            Assert.Equal(DialogResult.OK, start.DialogResult);
            Assert.Equal(10u, Logger.MissionPeriod);
            Assert.NotEqual(0, Logger.MissionFlags & 0x8000);
            Assert.Equal(4660, start.Paired);
            Assert.Equal("Batch 7", process.Name);
            UI.Dispose(start);
        }

        [Fact]
        public void ZeroRateIsRefusedAndNothingSent()
        {
            Start start = StartDialog(new PROCESS());
            uint period = Logger.MissionPeriod;
            UI.Get<TextBox>(start, "tbTitle").Text = "Batch 8";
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
            // The mission the logger records: one reading every 10 s from now.
            communication();
            PROCESS process = new PROCESS();
            process.Start();
            Stop stop = StopDialog(process, true);
            stop.bStop.PerformClick();
            Assert.True(UI.Pump(() => stop.DialogResult == DialogResult.OK, 20000));
            UI.Dispose(stop);
            // Eight words recorded; the marker at 5 repeats the reading before it.
            Assert.Equal(8, process.Temperatures.Count);
            Assert.Equal(10, (process.Temperatures[1].When - process.Temperatures[0].When).TotalSeconds, 3);
            Assert.Equal(process.Temperatures[4].Temperature, process.Temperatures[5].Temperature);
            string folder = Path.Combine(Path.GetTempPath(), "stop-" + Guid.NewGuid().ToString("N"));
            Assert.True(process.Save(folder));
            Assert.Equal(8, PROCESS.Load(Path.Combine(folder, "LastProcess.xml")).Temperatures.Count);
        }

        static void communication()
        {
            SolnoRel.communication link = Devices.Link();
            PeltaVia.PeltaVia logger = PeltaVia.PeltaVia.GetPeltaVia(link);
            logger.setCommunication(link);
            logger.fastconnect();
            PeltaVia.VelvirexMission mission = logger.getMissionObject();
            mission.period = 10;
            mission.epoch = DateTime.Now;
            logger.startMission(mission);
            link.getReaderPort().close();
        }

        [Fact]
        public void StopWithoutDevicesIsAPlainConfirmation()
        {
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
