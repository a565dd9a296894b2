/*
 * Edits the fields of a PROCESS object and, when StartDevice is set, also starts a mission on a
 * device reached through a disk interface control. Start_Load copies Process into the controls. A
 * timer then calls Scan every second, which puts an interface control into pInterface and enables
 * bStart only while that control reports idle. bStart_Click validates the inputs, writes them back
 * into Process, programs and starts the device, records Paired and sets DialogResult. The Serving
 * flag keeps timer ticks from overlapping, and FormClosed closes whatever device the panel still
 * holds.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Management;
using System.Windows.Forms;
using ProcessControlUnit;
using SolnoRel;
using PeltaVia;
using MelviRix;

#endregion

namespace ProcessControlUnit
{
	public partial class Start : Form
	{
        /// <summary>
        /// Read by Start_Load and written by bStart_Click. The parameterless constructor leaves it
        /// null, and Start_Load then fills nothing.
        /// </summary>
        public PROCESS Process;
        /// <summary>
        /// Set for the length of a timer tick. A tick that finds it already set returns at once,
        /// and Start_FormClosed waits on it before stopping the timer.
        /// </summary>
        private bool Serving = false;
        /// <summary>
        /// Stays 0 unless a device mission starts in bStart_Click. It then holds
        /// INTERFACE.SDD.E2address, so the caller can read it after the dialog returns OK.
        /// </summary>
        public ushort Paired = 0;
        /// <summary>
        /// When true, the form shows the interface panel and the rate and length groups, disables
        /// bStart until Scan finds an idle interface, and makes timer ticks scan.
        /// </summary>
        public bool StartDevice;
        public bool RecordData;
        #region Constructors
        /// <summary>
        /// StartDevice is false here, so bStart is enabled from the start and the timer ticks do
        /// nothing.
        /// </summary>
        public Start()
		{
			//
			// The InitializeComponent() call is required for Windows Forms designer support.
			//
			InitializeComponent();
            Serving = false;
            Paired = 0;
            StartDevice = false;
            pInterface.Visible = this.StartDevice;
            bStart.Enabled = !this.StartDevice;
            gbMission.Visible = StartDevice;
            gbLength.Visible = StartDevice;
		}
        /// <summary>
        /// In LITE mode the process info and target groups are only hidden. Their controls keep
        /// their values and bStart_Click still reads them.
        /// </summary>
        public Start(PROCESS Process, bool StartDevice, SECURITY.Security.PROGRAMMODE ProgramMode, bool RecordData)
        {
            //
            // The InitializeComponent() call is required for Windows Forms designer support.
            //
            InitializeComponent();
            this.Process = Process;
            Serving = false;
            Paired = 0;
            this.StartDevice = StartDevice;
            this.RecordData = RecordData;
            pInterface.Visible = this.StartDevice;
            bStart.Enabled = !this.StartDevice;
            gbMission.Visible = StartDevice;
            gbLength.Visible = StartDevice;
            if (ProgramMode == SECURITY.Security.PROGRAMMODE.LITE)
            {
                gbProcessInfo.Visible = false;
                gbTarget.Visible = false;
            }
        }
		#endregion
		#region Methods
        private void Start_Load(object sender, EventArgs e)
        {
            // Without a Process the controls keep the values set by the designer.
            if (Process != null)
            { 
                tbTitle.Text = Process.Name;
                tbOperator.Text = Process.Operator;
                tbBatchNumber.Text = Process.BatchNumber;
                if (!Double.IsNaN(Process.NominalTemperature))
                    tbNominalTemperature.Text = Process.NominalTemperature.ToString();
                else
                    tbNominalTemperature.Text = "";
                tbValidationProgram.Text = Process.ValidationProgram;
                tbReportNumber.Text = Process.ReportNumber;
                tbProductCode.Text = Process.ProductCode;
                tbNote.Text = Process.Notes;
                // A TimeSpan's Seconds and Minutes components run from 0 to 59, which fits the
                // maximum of 60 on these controls.
                nudSS.Value = Process.Rate.Seconds;
                nudMM.Value = Process.Rate.Minutes;
                // The cast drops the fraction and Math.Min caps the value at nudHH's maximum,
                // because the Value setter rejects out-of-range values. Example: 26.5 total hours
                // becomes 26, then 24.
                nudHH.Value = Math.Min(24,(decimal)(int)Process.Rate.TotalHours);
                // The same cap of 24 applies to the process-length hours.
                nud2HH.Value = Math.Min(24, (decimal)(int)Process.MaximumDuration.TotalHours);
                nud2MM.Value = Process.MaximumDuration.Minutes;
                // Both this formatting and double.TryParse in bStart_Click use the current
                // culture, so the text round-trips. Example: N = 121.11 shows as "121.11".
                tbN.Text = Process.N.ToString("#0.00");
                tbZ.Text = Process.Z.ToString("##0.00");
                tbCutoff.Text = Process.Cutoff.ToString("##0.00");
                tbTMin.Text = Process.Minimum.ToString("##0.00");
                // F0Helper splits the stored Target into the minutes and seconds that the controls
                // show. bStart_Click rebuilds Target from those two controls.
                F0Helper aux = new F0Helper(Process.Target);
                nudTargetMM.Value = aux.Minutes;
                nudTargetSS.Value = aux.Seconds;
                aux = new F0Helper(Process.PreTarget);
                nudPreTargetMM.Value = aux.Minutes;
                nudPreTargetSS.Value = aux.Seconds;
            }
        }
        /// <summary>
        /// Rejects empty names, names over 250 characters, names with any invalid file-name or path
        /// character, and names that end in a dot. Example: "Batch 7." fails, and "Batch/7" fails
        /// because '/' is an invalid file-name character.
        /// </summary>
        private bool FileNameIsValid(string Name)
        {
            if ((Name.Length == 0) || (Name.Length > 250))
                return false;
            else if (Name.IndexOfAny(Path.GetInvalidFileNameChars()) != -1)
                return false;
            else if (Name.IndexOfAny(Path.GetInvalidPathChars()) != -1)
                return false;
            else if (Name.EndsWith("."))
                return false;
            else
                return true;
        }
        /// <summary>
        /// The checks run in a fixed order and stop at the first failure, which places an error
        /// mark on the failing control and keeps the dialog open. Values written into Process from
        /// here on stay written even when a later device check fails.
        /// </summary>
        private void bStart_Click(object sender, EventArgs e)
        {
            // Clears earlier marks so that only the current failure is shown.
            epError.Clear();
            if (!FileNameIsValid(tbTitle.Text))
            {
                epError.SetError(tbTitle, "Description Must Be A Valid File Name");
            }
            else
            {
                double N = double.NaN;
                if (!double.TryParse(tbN.Text, out N))
                {
                    epError.SetError(tbN, "Not Valid Value");
                }
                else
                {
                    double Z = double.NaN;
                    if (!double.TryParse(tbZ.Text, out Z))
                    {
                        epError.SetError(tbZ, "Not Valid Value");
                    }
                    else
                    {
                        double Cutoff = double.NaN;
                        if (!double.TryParse(tbCutoff.Text, out Cutoff))
                        {
                            epError.SetError(tbCutoff, "Not Valid Value");
                        }
                        else
                        {
                            double Minimum = double.NaN;
                            if (!double.TryParse(tbTMin.Text, out Minimum))
                            {
                                epError.SetError(tbTMin, "Not Valid Value");
                            }
                            else
                            {
                                // Nominal temperature is optional: an empty field passes, and a
                                // non-empty one must parse.
                                if (tbNominalTemperature.Text.Length > 0)
                                {
                                    double auxValue;
                                    if (!double.TryParse(tbNominalTemperature.Text, out auxValue))
                                    {
                                        epError.SetError(tbNominalTemperature, "Not Valid Value");
                                        return;
                                    }
                                }
                                Process.Minimum = Minimum;
                                Process.N = N;
                                Process.Z = Z;
                                Process.Cutoff = Cutoff;
                                // Builds Target from minutes and seconds, the reverse of the split
                                // in Start_Load.
                                F0Helper Helper = new F0Helper((int)nudTargetMM.Value, (int)nudTargetSS.Value);
                                Process.Target = Helper.F0;
                                Helper = new F0Helper((int)nudPreTargetMM.Value, (int)nudPreTargetSS.Value);
                                Process.PreTarget = Helper.F0;
                                // Seconds are always 0. Example: 2 and 30 give 2:30:00.
                                Process.MaximumDuration = new TimeSpan((int)nud2HH.Value, (int)nud2MM.Value, 0);
                                // Example: 0, 1 and 30 give a 90-second rate.
                                TimeSpan aux = new TimeSpan((int)nudHH.Value, (int)nudMM.Value, (int)nudSS.Value);
                                Process.Rate = aux;
                                if (StartDevice)
                                {
                                    // A zero rate is refused only when a device is started.
                                    // Otherwise it is stored as is.
                                    if (aux.TotalSeconds == 0)
                                    {
                                        epError.SetError(gbMission, "Transmission Rate Not Valid");
                                        return;
                                    }
                                    MelviRix.TSterilDiskInterface INTERFACE = null;
                                    // Takes the first interface control in the panel, which is the
                                    // one Scan added.
                                    foreach (Control ix in pInterface.Controls)
                                    {
                                        if (ix is MelviRix.TSterilDiskInterface)
                                        {
                                            INTERFACE = (TSterilDiskInterface)ix;
                                            break;
                                        }
                                    }
                                    // The short-circuit order keeps Device and GetCurrentStatus
                                    // from being read when no control exists.
                                    if ((INTERFACE == null) || (INTERFACE.Device == null) || (INTERFACE.GetCurrentStatus() != TSterilDiskInterface.STATUS.STS_IDLE))
                                    {
                                        epError.SetError(pInterface, "Interface Not Ready");
                                        return;
                                    }
                                    try
                                    {
                                        // The period is the rate in seconds, and stop is start
                                        // plus the maximum length in seconds. Example: a 90 s rate
                                        // and 2:30 length give period 90 and stop 9000. The
                                        // control ranges keep stop at or below 90000.
                                        INTERFACE.SDM.start = 0;
                                        INTERFACE.SDM.epoch = DateTime.Now;
                                        INTERFACE.SDM.period = (uint)Process.Rate.TotalSeconds;
                                        INTERFACE.SDM.stop = INTERFACE.SDM.start + (uint)Process.MaximumDuration.TotalSeconds;
                                        INTERFACE.SDM.time = 0;
                                        INTERFACE.SDM.next = 0;
                                        // ACQ_FLAG_RADIO is always set; ACQ_FLAG_ONLY_RADIO is
                                        // added only when RecordData is false. Both are set before
                                        // INTERFACE.Start() so the device receives them with the
                                        // mission.
                                        INTERFACE.SDM.flags = VelvirexMission.ACQ_FLAG_RADIO;
                                        if (!RecordData)
                                            INTERFACE.SDM.flags |= VelvirexMission.ACQ_FLAG_ONLY_RADIO;
                                        // A null mission and any exception are handled the same
                                        // way: the panel gets an error mark and the dialog stays
                                        // open.
                                        VelvirexMission Mission = INTERFACE.Start();
                                        if (Mission == null)
                                        {
                                            epError.SetError(pInterface, "Error Starting Device");
                                            return;
                                        }
                                    }
                                    catch (Exception)
                                    {
                                        epError.SetError(pInterface, "Error Starting Device");
                                        return;
                                    }
                                    // The address is read before Disconnect.
                                    Paired = INTERFACE.SDD.E2address;
                                    INTERFACE.SDD.Disconnect();
                                }
                                // The descriptive text fields are copied only after every check,
                                // including the device start, has passed.
                                Process.Name = tbTitle.Text;
                                Process.Operator = tbOperator.Text;
                                Process.BatchNumber = tbBatchNumber.Text;
                                double auxD;
                                // The field is written only when the text parses, so an empty
                                // field leaves the value already in Process.
                                if (double.TryParse(tbNominalTemperature.Text, out auxD))
                                    Process.NominalTemperature = auxD;
                                else
                                    auxD = double.NaN;
                                Process.ValidationProgram = tbValidationProgram.Text;
                                Process.ReportNumber = tbReportNumber.Text;
                                Process.ProductCode = tbProductCode.Text;
                                Process.Notes = tbNote.Text;
                                // On a modal dialog this closes the form, which raises
                                // Start_FormClosed.
                                DialogResult = DialogResult.OK;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The designer enables this timer at a 1000 ms interval from construction.
        /// </summary>
        void tTimer_Tick(object sender, EventArgs e)
        {
            if (Serving)
                return;
            Serving = true;
            if (StartDevice)
                Scan(pInterface, bStart);
            Serving = false;
        }
        /// <summary>
        /// Keeps the interface panel in pInterface: scans for a disk interface while there is
        /// none, and enables bStart while the panel is idle. The Stop dialog scans the same way.
        /// </summary>
        internal static void Scan(Panel pInterface, Button bStart)
        {
            {
                // The panel holds at most one interface control that Scan adds, because Scan adds
                // one only when this search finds none.
                MelviRix.TSterilDiskInterface INTERFACE = null;
                foreach (Control ix in pInterface.Controls)
                {
                    if (ix is MelviRix.TSterilDiskInterface)
                    {
                        INTERFACE = (TSterilDiskInterface)ix;
                        break;
                    }
                }
                // An existing control leads to one of three outcomes: it is removed when its
                // device is gone, bStart is enabled when it is idle, and bStart is disabled in any
                // other state.
                if (INTERFACE != null)
                {
                    if (INTERFACE.Device == null)
                    {
                        // A panel control whose device has gone is removed, and disposed, so the
                        // next tick scans the ports again.
                        pInterface.Controls.Remove(INTERFACE);
                        INTERFACE.Dispose();
                        bStart.Enabled = false; 
                    }
                    else if (INTERFACE.GetCurrentStatus() == TSterilDiskInterface.STATUS.STS_IDLE)
                    {
                        bStart.Enabled = true;
                    }
                    else
                    {
                        // Writes only on a change, so a busy interface does not reset the property
                        // on every tick.
                        if (bStart.Enabled == true)
                            bStart.Enabled = false;
                    }
                }
                else
                {
                    // With no control present, serial devices are tried first, opened by index.
                    // The first one that opens is wrapped in a new interface control and placed in
                    // front in the panel.
                    device ttydevice = new deviceRS232HD();
                    string[] tty = ttydevice.listDevices();
                    //Manual UART interface
                    int i = 0;
                    for (i=0; i<tty.Length; ++i)
                    {
                        try
                        {
                            if (ttydevice.open(i, 9600))
                            {
                                INTERFACE = new TSterilDiskInterface(ttydevice);
                                pInterface.Controls.Add(INTERFACE);
                                INTERFACE.BringToFront();
                                break;
                            }
                        }
                        catch (Exception)
                        {
                            // Any exception ends the serial search and falls through to USB.
                            ttydevice = null;
                            break;
                        }
                    }
                    // Reaching the end of the loop without a break means no serial device opened,
                    // which includes an empty list. The null value then sends the search to USB.
                    if (i == tty.Length)
                        ttydevice = null;
                    if (ttydevice == null)
                    {
                        //USB Interface
                        ttydevice = new deviceUSB2();
                        // This instance is used only to list device names. Each candidate gets a
                        // fresh deviceUSB2, opened by name.
                        string[] USB = ttydevice.listDevices();
                        ttydevice = null;
                        for (i = 0; i < USB.Length; ++i)
                        {
                            ttydevice = new deviceUSB2();
                            try
                            {
                                // A refused open or an exception drops that candidate and moves to
                                // the next one. If none opens, the panel stays empty and the next
                                // tick scans again.
                                if (((deviceUSB2)ttydevice).open(USB[i], 9600))
                                {
                                    INTERFACE = new TSterilDiskInterface(ttydevice);
                                    pInterface.Controls.Add(INTERFACE);
                                    INTERFACE.BringToFront();
                                    break;
                                }
                                else
                                    ttydevice = null;
                            }
                            catch (Exception)
                            {
                                ttydevice = null;
                            }
                        }
                        if (i == USB.Length)
                            ttydevice = null;
                    }
                }
            }
        }
        #endregion
        #region Events
        /// <summary>
        /// Runs on both OK and Cancel. It waits out a running tick and stops the timer so no scan
        /// adds a new control. It then closes the panel's device and disposes its control.
        /// </summary>
        void Start_FormClosed(object sender, FormClosedEventArgs e)
        {
            while (Serving);
            tTimer.Enabled = false;
            MelviRix.TSterilDiskInterface INTERFACE = null;
            foreach (Control ix in pInterface.Controls)
            {
                if (ix is MelviRix.TSterilDiskInterface)
                {
                    INTERFACE = (TSterilDiskInterface)ix;
                    break;
                }
            }
            if (INTERFACE != null)
            {
                if (INTERFACE.Device != null)
                    INTERFACE.Device.close();
                INTERFACE.Dispose();
            }
        }
        /// <summary>
        /// Fills N and Z with one fixed preset pair. bPU_Click fills another.
        /// </summary>
        void bF0_Click(object sender, EventArgs e)
        {
            tbN.Text = (121.11).ToString("##0.00");
            tbZ.Text = "10";
        }
        void bPU_Click(object sender, EventArgs e)
        {
            tbN.Text = "60";
            tbZ.Text = "7";
        }
        #endregion

        /// <summary>
        /// The components container owns epError and tTimer, because both were created with it, so
        /// disposing it disposes them too.
        /// </summary>
        protected override void Dispose(bool disposing)
		{
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
