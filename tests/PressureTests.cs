/*
 * Checks the pressure path: a C420 reader's calibration round trip and its conversion from counts
 * to bar, a running unit recording the pressure of its channel, and the error shown when no reader
 * is present. The simulated device set is chosen by the PCU_DEVICES environment variable. When it
 * is null the default set is used; otherwise it names a folder built by Devices.Without that
 * leaves one device file out. The variable is process-wide, so each test sets it before creating
 * its readers.
 */
using System;
using System.IO;
using System.Windows.Forms;
using ProcessControlUnit;
using Xunit;

namespace Tests
{
    public class PressureTests
    {
        [Fact]
        public void CalibrationWrittenIsReadBackAndTurnsCountsIntoBar()
        {
            // Null clears the variable, so C420.Find looks in the default device set.
            Environment.SetEnvironmentVariable("PCU_DEVICES", null);
            C420 reader = new C420();
            reader.connect(C420.Find());
            Configuration420 written = new Configuration420();
            written.Set(1, 0.001f, 0, 0, 0, 1, 0);
            written.Set(3, 0.01f, 1, 0, 1, 0, 0.5f);
            Assert.True(reader.SetCalibration(written));
            // The reader's held configuration is cleared, so the comparison below checks what
            // GetCalibration returns on its own.
            reader.Configuration = null;
            Configuration420 read = reader.GetCalibration();
            Assert.Equal(written.Data, read.Data);
            // C = 0.01 * 100 + 1 = 2; pressure = C² + 0.5.
            Assert.Equal(4.5, reader.Counts2Pressure(3, 100), 5);
            // usbSendAndWait returns the reply as an object; cast to an ID message, it must carry
            // the name "C420".
            Assert.Equal("C420", ((C420_MESSAGE_ID)reader.usbSendAndWait(new C420_MESSAGE_ID())).getName());
            reader.disconnect();
        }

        /// <summary>
        /// Builds a unit paired to logger 4660 that reads pressure on channel 1 at rate 1, with a
        /// fresh C420 handed to its PCU.
        /// </summary>
        static Unit PressureUnit()
        {
            PCUSetup setup = Unit.Paired(4660);
            setup.ReadPressure = true;
            setup.PressureChannel = 1;
            setup.PressureRate = 1;
            Unit unit = new Unit(setup);
            unit.Pcu.SetPressureReader(new C420());
            return unit;
        }

        [Fact]
        public void ARunningProcessRecordsThePressureOfItsChannel()
        {
            // The simulated receiver hears logger 4660, so the unit has a paired logger while its
            // process runs.
            ReceiverTests.Hearing("1212345678 4660 2030-06-30 121.5");
            using (Unit unit = PressureUnit())
            {
                unit.Start("Pressed", 60);
                // Pumps messages for up to 20 s until two pressure readings exist; on failure the
                // message gives the count and the error shown on lPValue.
                Assert.True(UI.Pump(() => unit.Process.Pressures.Count >= 2, 20000), unit.Process.Pressures.Count + " " + unit.Get<ErrorProvider>("errorProvider1").GetError(unit.Get<Label>("lPValue")));
                // Channel 1 reads 2000 counts: C = 0.001 * 2000 = 2, pressure = 1 * C.
                Assert.Equal(2.0, unit.Process.Pressures[0].pressure, 5);
                // Only one pressure value occurs, so the current, maximum and minimum labels all
                // show 2 formatted with the same pattern as the form.
                Assert.Equal(2.0.ToString("##0.00 bar"), unit.Get<Label>("lPValue").Text);
                Assert.Equal(2.0.ToString("##0.00 bar"), unit.Get<Label>("lPVMax").Text);
                Assert.Equal(2.0.ToString("##0.00 bar"), unit.Get<Label>("lPVMin").Text);
                unit.Get<C420>("PressureReader").disconnect();
            }
        }

        [Fact]
        public void AnUnpluggedReaderIsReported()
        {
            // The device folder lacks c420.txt, so no pressure reader can be found.
            Environment.SetEnvironmentVariable("PCU_DEVICES", Devices.Without("c420.txt"));
            using (Unit unit = PressureUnit())
            {
                Label value = unit.Get<Label>("lPValue");
                // Waits up to 3 s for the unit to put an error on the pressure value label.
                Assert.True(UI.Pump(() => unit.Get<ErrorProvider>("errorProvider1").GetError(value) != "", 3000));
                Assert.Equal("No Pressure Reader Found. Check Pressure Reader Or Click Setup To Fix.", unit.Get<ErrorProvider>("errorProvider1").GetError(value));
            }
        }
    }
}
