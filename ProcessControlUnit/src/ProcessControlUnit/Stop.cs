using System;
using System.Windows.Forms;
using MelviRix;
using PeltaVia;

namespace ProcessControlUnit
{
    /// <summary>
    /// The counterpart of Start: confirms the stop and, with StopDevices, stops the docked logger's
    /// mission; with DownloadRecordedData too, it then takes the logger's recorded readings into
    /// the process, so that readings the radio missed are kept.
    /// </summary>
    public class Stop : Form
    {
        PROCESS Process;
        bool StopDevices;
        bool DownloadRecordedData;
        bool Downloading = false;
        bool Serving = false;
        public Panel pInterface = new Panel();
        public Button bStop = new Button();
        Button bCancel = new Button();
        Label lQuestion = new Label();
        Label lTarget = new Label();
        ErrorProvider epError = new ErrorProvider();
        Timer tTimer = new Timer();

        /// <summary>
        /// The dialog is built in code. It is enlarged to hold the interface panel only when
        /// devices are stopped.
        /// </summary>
        public Stop(PROCESS Process, bool StopDevices, SECURITY.Security.PROGRAMMODE ProgramMode, bool DownloadRecordedData)
        {
            this.Process = Process;
            this.StopDevices = StopDevices;
            this.DownloadRecordedData = DownloadRecordedData;
            Text = "Stop";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ClientSize = new System.Drawing.Size(StopDevices ? 300 : 260, StopDevices ? 400 : 110);
            lQuestion.Text = "Stop \"" + Process.Name + "\" ?";
            lQuestion.SetBounds(8, 8, 244, 20);
            lTarget.Text = "F0/PU " + new F0Helper(Process.F0) + " of target " + new F0Helper(Process.Target) + " (MM:SS)";
            lTarget.SetBounds(8, 30, 244, 20);
            // As in Start, LITE mode hides the targets.
            lTarget.Visible = ProgramMode != SECURITY.Security.PROGRAMMODE.LITE;
            pInterface.SetBounds(8, 54, 130, 340);
            pInterface.Visible = StopDevices;
            bStop.Text = "Stop";
            bStop.SetBounds(ClientSize.Width - 162, ClientSize.Height - 33, 75, 25);
            // With StopDevices, Stop stays disabled until Scan finds an idle interface.
            bStop.Enabled = !StopDevices;
            bStop.Click += bStop_Click;
            bCancel.Text = "Cancel";
            bCancel.SetBounds(ClientSize.Width - 83, ClientSize.Height - 33, 75, 25);
            bCancel.DialogResult = DialogResult.Cancel;
            Controls.AddRange(new Control[] { lQuestion, lTarget, pInterface, bStop, bCancel });
            CancelButton = bCancel;
            tTimer.Interval = 1000;
            tTimer.Tick += tTimer_Tick;
            // The timer runs only with StopDevices, so otherwise nothing is scanned.
            tTimer.Enabled = StopDevices;
            FormClosed += Stop_FormClosed;
        }

        /// <summary>
        /// Returns the first interface control in the panel, or null.
        /// </summary>
        TSterilDiskInterface Interface()
        {
            foreach (Control ix in pInterface.Controls)
                if (ix is TSterilDiskInterface)
                    return (TSterilDiskInterface)ix;
            return null;
        }

        void tTimer_Tick(object sender, EventArgs e)
        {
            if (Serving)
                return;
            Serving = true;
            // While downloading, scanning stops and each tick waits for the panel to be idle
            // again, or gone.
            if (!Downloading)
                Start.Scan(pInterface, bStop);
            else if (Interface() == null || Interface().GetCurrentStatus() == TSterilDiskInterface.STATUS.STS_IDLE)
            {
                // If the interface went away during the download, the dialog still closes, without
                // the recorded readings.
                if (Interface() != null)
                    TakeRecordedReadings(Interface().SDD);
                // Setting DialogResult may close the dialog at once, and Stop_FormClosed waits
                // for Serving.
                Serving = false;
                DialogResult = DialogResult.OK;
                return;
            }
            Serving = false;
        }

        /// <summary>
        /// Each recorded reading is stamped with the mission's epoch plus its index times the
        /// period; a time the process already holds a reading for (within half a period) is
        /// skipped.
        /// </summary>
        void TakeRecordedReadings(PeltaVia.PeltaVia SDD)
        {
            VelvirexMission mission = SDD.currentMission;
            // Readings are timed from the epoch plus the mission's start offset in seconds.
            DateTime epoch = mission.epoch.AddSeconds(mission.start);
            for (ushort i = 0; i < SDD.TotalAcq; i++)
            {
                ushort counts = SDD.getLoggedReading(i).value[0];
                // With a period of 60 s, reading 3 is stamped 180 s after that point.
                DateTime when = epoch.AddSeconds((double)i * mission.period);
                // A value of 0xFFFF is skipped. So is a time within half a period of a reading the
                // process already holds, e.g. within 30 s when the period is 60 s.
                if (counts == 0xFFFF || Process.Temperatures.Exists(t => Math.Abs((t.When - when).TotalSeconds) < mission.period / 2.0))
                    continue;
                Process.AddTemperature(when, SDD.countsToCelsius(counts), SDD.serial, SDD.E2Expiry, SDD.E2address);
            }
        }

        void bStop_Click(object sender, EventArgs e)
        {
            epError.Clear();
            if (StopDevices)
            {
                TSterilDiskInterface INTERFACE = Interface();
                if (INTERFACE == null || INTERFACE.Device == null || INTERFACE.GetCurrentStatus() != TSterilDiskInterface.STATUS.STS_IDLE)
                {
                    epError.SetError(pInterface, "Interface Not Ready");
                    return;
                }
                // A failed stop leaves the dialog open.
                if (!INTERFACE.Stop())
                {
                    epError.SetError(pInterface, "Error Stopping Device");
                    return;
                }
                if (DownloadRecordedData)
                {
                    // The timer finishes once the download has brought the panel back to idle.
                    Downloading = true;
                    bStop.Enabled = false;
                    // The dialog stays open here; the timer closes it once the download ends.
                    INTERFACE.Download();
                    return;
                }
            }
            // Reached with no devices to stop, or after a stop that needs no download.
            DialogResult = DialogResult.OK;
        }

        void Stop_FormClosed(object sender, FormClosedEventArgs e)
        {
            while (Serving) ;
            tTimer.Enabled = false;
            TSterilDiskInterface INTERFACE = Interface();
            if (INTERFACE != null)
            {
                if (INTERFACE.Device != null)
                    INTERFACE.Device.close();
                INTERFACE.Dispose();
            }
        }
    }
}
