/*
 * Runs the ProcessControlUnit control the way a user would. Each test calls its event handlers by
 * name through UI.Call, and it answers the modal dialogs those handlers open with callbacks
 * registered through UI.WhenShown before the call. Unit serialises a PCUSetup as setup.xml into a
 * new temp folder, loads the unit from that folder and hosts it in a shown Form.
 * ReceiverTests.Hearing sets the line the receiver reports, and tests that need a new reading
 * rewrite receiver.txt in the folder it returns. Tests then pump messages until a condition holds
 * or a timeout passes. The last tests build the Start dialog directly, with no Unit.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ProcessControlUnit;
using Xunit;
using PCU = ProcessControlUnit.ProcessControlUnit;

namespace Tests
{
    /// <summary>
    /// A ProcessControlUnit as the program builds it: from the setup.xml in its folder.
    /// </summary>
    public class Unit : IDisposable
    {
        /// <summary>
        /// Parent form for the unit; showing it in the constructor creates the window handles
        /// before any handler is called.
        /// </summary>
        public Form Host = new Form();
        public PCU Pcu;
        /// <summary>
        /// The GUID gives each Unit its own folder, so one test never reads another test's
        /// setup.xml or Data files.
        /// </summary>
        public string Folder = Path.Combine(Path.GetTempPath(), "unit-" + Guid.NewGuid().ToString("N"));

        public Unit(PCUSetup setup)
        {
            Directory.CreateDirectory(Folder);
            // The using block closes the writer before LoadFromConfiguration reads setup.xml from
            // the same folder, which is passed as both folder arguments.
            using (StreamWriter w = new StreamWriter(Path.Combine(Folder, "setup.xml")))
                new System.Xml.Serialization.XmlSerializer(typeof(PCUSetup)).Serialize(w, setup);
            Pcu = PCU.LoadFromConfiguration(Folder, Folder, SECURITY.Security.PROGRAMMODE.PRO);
            Host.Controls.Add(Pcu);
            Host.Show();
        }

        /// <summary>
        /// A setup that names the receiver ReceiverTests exposes and pairs one address in LIST
        /// mode. Paired(4660) matches the logger in the lines the tests make the receiver hear;
        /// Paired(1) leaves that logger unpaired for the pairing test.
        /// </summary>
        public static PCUSetup Paired(ushort address)
        {
            return new PCUSetup { Identity = "Unit", ReceiverHID = ReceiverTests.Name, ReceiverPairing = Receiver.PAIRING.LIST, ReceiverPaired = new List<ushort> { address }, PressureRate = 60, PressureChannel = 1 };
        }

        public T Get<T>(string name) { return UI.Get<T>(Pcu, name); }
        public PROCESS Process { get { return Get<PROCESS>("Process"); } }
        public string Status { get { return Get<object>("Status").ToString(); } }

        /// <summary>
        /// Starts a process through the unit's Start button and its dialog, left open for
        /// openMs first.
        /// </summary>
        public void Start(string title, int targetSeconds, int openMs = 0)
        {
            // The callback is registered first because tsbStart_Click opens the dialog, and the
            // process must already be RUNNING when that call returns.
            UI.WhenShown("Start", f =>
            {
                // Pumping while the dialog stays open lets readings arrive before the process
                // starts.
                UI.Pump(openMs);
                UI.Get<TextBox>(f, "tbTitle").Text = title;
                UI.Get<NumericUpDown>(f, "nudTargetMM").Value = 0;
                UI.Get<NumericUpDown>(f, "nudTargetSS").Value = targetSeconds;
                UI.Get<NumericUpDown>(f, "nudPreTargetMM").Value = 0;
                // Integer division: a 4 s target gives a 2 s pre-target and 40 gives 20, while 5
                // gives 2.
                UI.Get<NumericUpDown>(f, "nudPreTargetSS").Value = targetSeconds / 2;
                UI.Call(f, "bStart_Click");
            });
            UI.Call(Pcu, "tsbStart_Click");
            Assert.Equal("RUNNING", Status);
        }

        public void Dispose()
        {
            ((IDisposable)Pcu).Dispose();
            UI.Dispose(Pcu);
            Host.Dispose();
            // PCU_DEVICES is process-wide, so clearing it keeps a later test from inheriting this
            // test's device folder.
            Environment.SetEnvironmentVariable("PCU_DEVICES", null);
        }
    }

    public class UnitTests
    {
        [Fact]
        public void SetupChoosesTheReceiverAndTheUnitFindsItAgain()
        {
            // Radio stays null because this setup names no receiver.
            Environment.SetEnvironmentVariable("PCU_DEVICES", null);
            using (Unit unit = new Unit(new PCUSetup { Identity = "Unit", StartDevices = true, RecordData = true, StopDevices = true, DownloadRecordedData = true, PressureRate = 60 }))
            {
                Assert.Null(unit.Get<Receiver>("Radio"));
                UI.WhenShown("Setup", f =>
                {
                    ComboBox receivers = UI.Get<ComboBox>(f, "cbRadioReceiver");
                    Assert.Contains(ReceiverTests.Name, receivers.Items.Cast<string>());
                    // The first save, with no receiver chosen, must fail with an error on the
                    // combo box and leave the dialog open for the steps below.
                    UI.Call(f, "bSave_Click");
                    Assert.Equal("No Receiver Selected", UI.Get<ErrorProvider>(f, "errorProvider1").GetError(receivers));
                    // Clearing Start Devices also clears Record Data and Download Recorded Data,
                    // as the next two assertions check.
                    UI.Get<CheckBox>(f, "cbStartDevices").Checked = false;
                    Assert.False(UI.Get<CheckBox>(f, "cbRecordData").Checked);
                    Assert.False(UI.Get<CheckBox>(f, "cbDownloadRecordedData").Checked);
                    receivers.SelectedItem = ReceiverTests.Name;
                    UI.Call(f, "bSave_Click");
                });
                UI.Call(unit.Pcu, "tsbSetup_Click");
                Assert.NotNull(unit.Get<Receiver>("Radio"));
                // Reading setup.xml back shows that the save went to disk and not only into the
                // running unit.
                PCUSetup saved;
                using (StreamReader r = new StreamReader(Path.Combine(unit.Folder, "setup.xml")))
                    saved = (PCUSetup)new System.Xml.Serialization.XmlSerializer(typeof(PCUSetup)).Deserialize(r);
                Assert.Equal(ReceiverTests.Name, saved.ReceiverHID);
                Assert.False(saved.StartDevices);

                UI.WhenShown("Setup", f =>
                {
                    Assert.Equal(ReceiverTests.Name, UI.Get<ComboBox>(f, "cbRadioReceiver").Text);
                    // Cancel closes the second dialog without saving again.
                    f.DialogResult = DialogResult.Cancel;
                });
                UI.Call(unit.Pcu, "tsbSetup_Click");

                // A second unit loaded from the same folder must find the receiver again from the
                // file alone. It is not a Unit, so it is disposed here by hand.
                PCU next = PCU.LoadFromConfiguration(unit.Folder, unit.Folder, SECURITY.Security.PROGRAMMODE.PRO);
                Assert.NotNull(UI.Get<Receiver>(next, "Radio"));
                ((IDisposable)next).Dispose();
                UI.Dispose(next);
            }
        }

        [Fact]
        public void PairingTakesTheChosenHeardLoggers()
        {
            // Logger 4660 is heard while the unit is paired only with address 1.
            ReceiverTests.Hearing("1212345678 4660 2030-06-30 121.5");
            using (Unit unit = new Unit(Unit.Paired(1)))
            {
                Action<Form> pick = null;
                // If 4660 is not listed yet, pick registers itself again for Pairing and returns
                // without closing the dialog, so that later callback makes the choice.
                pick = p =>
                {
                    CheckedListBox heard = ((Pairing)p).clbLoggers;
                    int index = heard.Items.IndexOf((ushort)4660);
                    if (index < 0)
                    {
                        UI.WhenShown("Pairing", pick);
                        return;
                    }
                    // Item 0 is unchecked and 4660 checked; the assertion after setup expects
                    // exactly {4660}, so no other item may stay checked.
                    heard.SetItemChecked(0, false);
                    heard.SetItemChecked(index, true);
                    ((Pairing)p).bOK.PerformClick();
                };
                UI.WhenShown("Setup", f =>
                {
                    UI.WhenShown("Pairing", pick);
                    UI.Call(f, "bPairing_Click");
                    Assert.True(UI.Get<RadioButton>(f, "rbPairingModeList").Checked);
                    // Setup is cancelled, yet Paired still changes, so pairing reaches the
                    // receiver without bSave_Click.
                    f.DialogResult = DialogResult.Cancel;
                });
                UI.Call(unit.Pcu, "tsbSetup_Click");
                Assert.Equal(new List<ushort> { 4660 }, unit.Get<Receiver>("Radio").Paired);
            }
        }

        [Fact]
        public void ARunningProcessFollowsTheReadingsAndStops()
        {
            // The returned folder lets the test change the reading heard by rewriting
            // receiver.txt.
            string devices = ReceiverTests.Hearing("1212345678 4660 2030-06-30 121.5");
            using (Unit unit = new Unit(Unit.Paired(4660)))
            {
                unit.Start("Run 1", 4);
                Assert.True(UI.Pump(() => unit.Process.Temperatures.Count >= 2, 5000));
                // The expected text uses the same format and culture as the label, so 121.5
                // compares equal wherever the decimal separator differs. With only one value
                // heard, the maximum label shows the same text.
                Assert.Equal(121.5.ToString("##0.00 °C"), unit.Get<Label>("lCValue").Text);
                Assert.Equal(unit.Get<Label>("lCValue").Text, unit.Get<Label>("lCVMax").Text);
                Assert.Equal(Color.LightGreen, unit.Get<Panel>("pC").BackColor);
                Assert.Contains("#°C", unit.Get<Label>("lMessage").Text);
                // F0 passes PreTarget (white), then Target (green).
                Assert.True(UI.Pump(() => unit.Get<Panel>("pFStatus").BackColor == Color.White, 5000));
                Assert.True(UI.Pump(() => unit.Get<Panel>("pFStatus").BackColor == Color.LightGreen, 5000));
                Assert.Equal(new F0Helper(unit.Process.F0).ToString(), unit.Get<Label>("lFValue").Text);

                // A 30 reading must turn the temperature panel light blue within 4 s.
                File.WriteAllText(Path.Combine(devices, "receiver.txt"), "1212345678 4660 2030-06-30 30");
                Assert.True(UI.Pump(() => unit.Get<Panel>("pC").BackColor == Color.LightBlue, 4000));
                // An E7 reading is shown as the text "E 7", not as a temperature.
                File.WriteAllText(Path.Combine(devices, "receiver.txt"), "1212345678 4660 2030-06-30 E7");
                Assert.True(UI.Pump(() => unit.Get<Label>("lCValue").Text == "E 7", 4000));

                // AnswerYes is set up before tsbStop_Click, and the Stop dialog is answered by the
                // callback registered next.
                UI.AnswerYes();
                UI.WhenShown("Stop", f => ((Stop)f).bStop.PerformClick());
                UI.Call(unit.Pcu, "tsbStop_Click");
                Assert.Equal("STOPPED", unit.Status);
                // Stopping saves the process as Data/LastProcess.xml under its title and shows the
                // graph.
                Assert.Equal("Run 1", PROCESS.Load(Path.Combine(unit.Folder, "Data", "LastProcess.xml")).Name);
                Assert.True(unit.Get<Data>("Graph").Visible);

                // Past MaximumDuration the process ends by itself.
                unit.Start("Run 2", 4);
                // MaximumDuration is cut to 1 s after the start. The unit must reach STOPPED
                // within 5 s with no click, and Run 2 replaces Run 1 in LastProcess.xml.
                unit.Process.MaximumDuration = TimeSpan.FromSeconds(1);
                Assert.True(UI.Pump(() => unit.Status == "STOPPED", 5000));
                Assert.Equal("Run 2", PROCESS.Load(Path.Combine(unit.Folder, "Data", "LastProcess.xml")).Name);
                Assert.True(unit.Get<Data>("Graph").Visible);
                unit.Get<Data>("Graph").Dispose();
            }
        }

        [Fact]
        public void ReadingsHeardWhileTheStartDialogIsOpenStayOutOfTheProcess()
        {
            ReceiverTests.Hearing("1212345678 4660 2030-06-30 121.5");
            using (Unit unit = new Unit(Unit.Paired(4660)))
            {
                // The receiver hears a packet a second; the dialog stays open 7 s.
                unit.Start("Run 4", 40, 7000);
                UI.Pump(2500);
                List<TREAD> readings = unit.Process.Temperatures;
                // At one packet a second, no more than the elapsed seconds plus one may count. If
                // Started was 2.6 s ago, the limit is 3.6, so at most 3 readings; readings kept
                // from the 7 s the dialog was open would exceed it.
                Assert.InRange(readings.Count, 1, (DateTime.Now - unit.Process.Started).TotalSeconds + 1);
                Assert.All(readings, t => Assert.True(t.When >= unit.Process.Started));
                // Distinct timestamps show that no reading was added twice.
                Assert.Equal(readings.Count, readings.Select(t => t.When).Distinct().Count());
            }
        }

        [Fact]
        public void DoubleClickCyclesTheF0Indicator()
        {
            ReceiverTests.Hearing("1212345678 4660 2030-06-30 121.5");
            using (Unit unit = new Unit(Unit.Paired(4660)))
            {
                Panel indicator = unit.Get<Panel>("pFStatus");
                // Each double-click moves the indicator to the next colour: white, then light
                // green, then light gray.
                foreach (Color next in new[] { Color.White, Color.LightGreen, Color.LightGray })
                {
                    UI.Call(unit.Pcu, "pFStatus_DoubleClick");
                    Assert.Equal(next, indicator.BackColor);
                }
            }
        }

        [Fact]
        public void StartDialogChecksItsFieldsAndPresetsF0AndPU()
        {
            PROCESS process = new PROCESS();
            Start start = new Start(process, false, SECURITY.Security.PROGRAMMODE.PRO, true);
            start.Show();
            ErrorProvider errors = UI.Get<ErrorProvider>(start, "epError");
            // The slash is not allowed in a Windows file name.
            UI.Get<TextBox>(start, "tbTitle").Text = "a/b";
            UI.Call(start, "bStart_Click");
            Assert.Equal("Description Must Be A Valid File Name", errors.GetError(UI.Get<TextBox>(start, "tbTitle")));
            UI.Get<TextBox>(start, "tbTitle").Text = "Lot 5";
            foreach (string box in new[] { "tbN", "tbZ", "tbCutoff", "tbTMin" })
            {
                // The original text is put back so that each box is the only invalid field while
                // it is checked, and so the final start can succeed.
                string kept = UI.Get<TextBox>(start, box).Text;
                UI.Get<TextBox>(start, box).Text = "x";
                UI.Call(start, "bStart_Click");
                Assert.Equal("Not Valid Value", errors.GetError(UI.Get<TextBox>(start, box)));
                UI.Get<TextBox>(start, box).Text = kept;
            }
            UI.Call(start, "bPU_Click");
            Assert.Equal("60", UI.Get<TextBox>(start, "tbN").Text);
            UI.Call(start, "bF0_Click");
            // bF0_Click replaces the 60 set by bPU_Click; the same format and culture as the
            // dialog are used to build the expected text.
            Assert.Equal(121.11.ToString("##0.00"), UI.Get<TextBox>(start, "tbN").Text);
            UI.Get<TextBox>(start, "tbCutoff").Text = "105";
            UI.Call(start, "bStart_Click");
            // The checks pass only when the dialog result is OK and the values have been copied
            // into process; N is compared to 2 decimals.
            Assert.Equal(DialogResult.OK, start.DialogResult);
            Assert.Equal("Lot 5", process.Name);
            Assert.Equal(121.11, process.N, 2);
            Assert.Equal(105, process.Cutoff);
            UI.Dispose(start);
        }

        [Fact]
        public void ATwentyFourHourLengthReopensAsTwentyFourHours()
        {
            PROCESS process = new PROCESS { Name = "Lot 6", MaximumDuration = TimeSpan.FromHours(24) };
            Start start = new Start(process, false, SECURITY.Security.PROGRAMMODE.PRO, true);
            start.Show();
            // 24 hours opens as 24 in the hours box and survives bStart_Click unchanged.
            Assert.Equal(24, UI.Get<NumericUpDown>(start, "nud2HH").Value);
            UI.Call(start, "bStart_Click");
            Assert.Equal(TimeSpan.FromHours(24), process.MaximumDuration);
            UI.Dispose(start);
        }

        [Fact]
        public void ArchiveOpensASavedProcessAndAnUnreadableFileGivesAnEmptyOne()
        {
            Environment.SetEnvironmentVariable("PCU_DEVICES", null);
            using (Unit unit = new Unit(new PCUSetup { Identity = "Unit", PressureRate = 60 }))
            {
                PROCESS old = new PROCESS { Name = "Earlier" };
                old.Start();
                old.AddTemperature(DateTime.Now, 120, 1, DateTime.Now, 1);
                // Saving into Data writes LastProcess.xml, the first path the loop opens.
                old.Save(Path.Combine(unit.Folder, "Data"));
                string bad = Path.Combine(unit.Folder, "Data", "bad.xml");
                File.WriteAllText(bad, "not a process");
                foreach (string file in new[] { Path.Combine(unit.Folder, "Data", "LastProcess.xml"), bad })
                {
                    UI.WhenShown("DialogForm", f =>
                    {
                        // The combo box that shows the *.xml pattern is the file name box; the
                        // path replaces the pattern before the dialog is accepted.
                        f.Controls.OfType<ComboBox>().First(c => c.Text == "*.xml").Text = file;
                        f.AcceptButton.PerformClick();
                    });
                    UI.Call(unit.Pcu, "tsbArchive_Click");
                    Assert.True(unit.Get<Data>("Graph").Visible);
                    // An unreadable file still opens the graph, with an empty process whose name
                    // is "".
                    Assert.Equal(file == bad ? "" : "Earlier", unit.Process.Name);
                }
                // The bad file comes last, so the empty process is the one checked here.
                Assert.Empty(unit.Process.Temperatures);
                unit.Get<Data>("Graph").Dispose();
            }
        }
    }
}
