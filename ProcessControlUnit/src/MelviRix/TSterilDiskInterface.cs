/*
 * Shows one reader and the logger attached to it in a small panel, driven by a one-second Windows
 * Forms timer that walks a state machine from an unlinked reader, through waiting for a logger and
 * connecting, to idle polling. Each tick advances Status in tTimer_Tick and then calls
 * UpdateStatus. UpdateStatus repaints the title, picture and labels only when the status changed,
 * or on every call while idle. Status, the connected logger object and its latest reading are
 * shared by the tick handler, the drawing code and the public Start, Stop and Download calls.
 * Download hands the transfer to a background worker, whose completion handler puts the control
 * back into the idle cycle.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace MelviRix
{
    /// <summary>
    /// Either constructor starts polling at once. The reader can be supplied later through Device,
    /// and the next tick picks it up from UNLINKED.
    /// </summary>
    public class TSterilDiskInterface : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Ticks normally run UNLINKED, LINKED, WAIT_DEVICE, DEVICE_FOUND, DEVICE_CONNECTED, IDLE.
        /// INVALID is only the starting OldStatus. UNSUPPORTED and DOWNLOADING have no case in the
        /// tick handler, so they hold until the reader becomes null or the download completes.
        /// </summary>
        public enum STATUS
        {
            STS_INVALID = 0,
            STS_UNSUPPORTED,
            STS_UNLINKED,
            STS_LINKED,
            STS_WAIT_DEVICE,
            STS_DEVICE_FOUND,
            STS_DEVICE_CONNECTED,
            STS_IDLE,
            STS_STARTING,
            STS_DOWNLOADING,
        }
        private System.Windows.Forms.ImageList ilStatus;
        private System.Windows.Forms.PictureBox pbStatus;
        private System.Windows.Forms.GroupBox gbInfo;
        /// <summary>
        /// Ticks every 1000 ms, stretched to 5000 ms while IDLE. Its handler makes every state
        /// transition except those made by Download and by the download completion.
        /// </summary>
        Timer tTimer;
        private System.Windows.Forms.Label lDType;
        private System.Windows.Forms.Label lDSerial;
        private System.Windows.Forms.Label lDTemperature;
        private System.Windows.Forms.Label lDBattery;
        private System.Windows.Forms.Label lDExpiry;
        private System.Windows.Forms.ToolTip ttHint;
        private System.Windows.Forms.Label lDStarted;
        private System.Windows.Forms.Label lDStep;
        private System.Windows.Forms.ProgressBar pbProgress;
        private System.ComponentModel.BackgroundWorker bwDownload;
        private System.Windows.Forms.Label lDPressure;
        private System.ComponentModel.IContainer components = null;

        SolnoRel.device SDI;
        /// <summary>
        /// Set for the length of a tick, so a tick arriving before the previous one finished
        /// returns without touching the state.
        /// </summary>
        bool ServingTimer;
        STATUS Status;
        /// <summary>
        /// The last status UpdateStatus drew. Starting it at INVALID makes the first call draw the
        /// UNLINKED layout.
        /// </summary>
        STATUS OldStatus;
        /// <summary>
        /// Reused for every connection attempt: each WAIT_DEVICE tick points it at the current
        /// reader before asking for a logger.
        /// </summary>
        SolnoRel.communication COM = new SolnoRel.communication();
        ProgressIndicator PI;
        /// <summary>
        /// Logger from the last WAIT_DEVICE lookup, or null. Each lookup overwrites it, even when
        /// the lookup returns null.
        /// </summary>
        public PeltaVia.PeltaVia SDD = null;
        /// <summary>
        /// Latest reading whose first channel was not INVALID. UpdateStatus reads channel 0 as
        /// temperature counts and channel 1 as pressure counts.
        /// </summary>
        PeltaVia.VelvirexRead SDR = null;

        /// <summary>
        /// Counts IDLE ticks to spread work over a 15-tick cycle. It is reset on DEVICE_FOUND and
        /// on entering IDLE.
        /// </summary>
        int Idle_Counter = 0;
        /// <summary>
        /// Failed checks and timeouts since the logger was found. Three of them in IDLE send the
        /// control back to WAIT_DEVICE, and only DEVICE_FOUND clears the count.
        /// </summary>
        int Idle_Retry = 0;
        /// <summary>
        /// Mission object taken from the logger on connection. Start sends it and then replaces it
        /// with the mission read back.
        /// </summary>
        public PeltaVia.VelvirexMission SDM = null;
        /// <summary>
        /// When true, every IDLE tick only checks the logger, so temperature, pressure and battery
        /// stop refreshing.
        /// </summary>
        public bool IdleOnlyCheck;

        protected override void Dispose( bool disposing )
        {
            if( disposing && (components != null) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TSterilDiskInterface));
            this.ilStatus = new System.Windows.Forms.ImageList(this.components);
            this.pbStatus = new System.Windows.Forms.PictureBox();
            this.gbInfo = new System.Windows.Forms.GroupBox();
            this.pbProgress = new System.Windows.Forms.ProgressBar();
            this.lDPressure = new System.Windows.Forms.Label();
            this.lDStep = new System.Windows.Forms.Label();
            this.lDStarted = new System.Windows.Forms.Label();
            this.lDExpiry = new System.Windows.Forms.Label();
            this.lDBattery = new System.Windows.Forms.Label();
            this.lDTemperature = new System.Windows.Forms.Label();
            this.lDSerial = new System.Windows.Forms.Label();
            this.lDType = new System.Windows.Forms.Label();
            this.tTimer = new System.Windows.Forms.Timer(this.components);
            this.ttHint = new System.Windows.Forms.ToolTip(this.components);
            this.bwDownload = new System.ComponentModel.BackgroundWorker();
            ((System.ComponentModel.ISupportInitialize)(this.pbStatus)).BeginInit();
            this.gbInfo.SuspendLayout();
            this.SuspendLayout();
            // 
            // ilStatus
            // 
            this.ilStatus.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilStatus.ImageStream")));
            this.ilStatus.TransparentColor = System.Drawing.Color.Transparent;
            this.ilStatus.Images.SetKeyName(0, "SDI.jpg");
            this.ilStatus.Images.SetKeyName(1, "SDISD.jpg");
            this.ilStatus.Images.SetKeyName(2, "SDISC.jpg");
            this.ilStatus.Images.SetKeyName(3, "SDISR.jpg");
            this.ilStatus.Images.SetKeyName(4, "pressure.jpg");
            this.ilStatus.Images.SetKeyName(5, "SDJ.jpg");
            this.ilStatus.Images.SetKeyName(6, "SCJ.jpg");
            // 
            // pbStatus
            // 
            this.pbStatus.Location = new System.Drawing.Point(2, 2);
            this.pbStatus.Name = "pbStatus";
            this.pbStatus.Size = new System.Drawing.Size(120, 180);
            this.pbStatus.TabIndex = 0;
            this.pbStatus.TabStop = false;
            // 
            // gbInfo
            // 
            this.gbInfo.Controls.Add(this.pbProgress);
            this.gbInfo.Controls.Add(this.lDPressure);
            this.gbInfo.Controls.Add(this.lDStep);
            this.gbInfo.Controls.Add(this.lDStarted);
            this.gbInfo.Controls.Add(this.lDExpiry);
            this.gbInfo.Controls.Add(this.lDBattery);
            this.gbInfo.Controls.Add(this.lDTemperature);
            this.gbInfo.Controls.Add(this.lDSerial);
            this.gbInfo.Controls.Add(this.lDType);
            this.gbInfo.Location = new System.Drawing.Point(2, 184);
            this.gbInfo.Name = "gbInfo";
            this.gbInfo.Size = new System.Drawing.Size(120, 146);
            this.gbInfo.TabIndex = 1;
            this.gbInfo.TabStop = false;
            this.gbInfo.Text = "SDI Not Connected";
            // 
            // pbProgress
            // 
            this.pbProgress.Location = new System.Drawing.Point(6, 123);
            this.pbProgress.Name = "pbProgress";
            this.pbProgress.Size = new System.Drawing.Size(108, 16);
            this.pbProgress.TabIndex = 7;
            this.pbProgress.Visible = false;
            // 
            // lDPressure
            // 
            this.lDPressure.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lDPressure.Location = new System.Drawing.Point(3, 107);
            this.lDPressure.Name = "lDPressure";
            this.lDPressure.Size = new System.Drawing.Size(111, 13);
            this.lDPressure.TabIndex = 8;
            this.lDPressure.Text = "---";
            this.lDPressure.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.ttHint.SetToolTip(this.lDPressure, "Current Pressure");
            // 
            // lDStep
            // 
            this.lDStep.Location = new System.Drawing.Point(3, 81);
            this.lDStep.Name = "lDStep";
            this.lDStep.Size = new System.Drawing.Size(111, 13);
            this.lDStep.TabIndex = 6;
            this.lDStep.Text = "---";
            this.lDStep.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.ttHint.SetToolTip(this.lDStep, "Acquisition Step");
            // 
            // lDStarted
            // 
            this.lDStarted.Location = new System.Drawing.Point(3, 68);
            this.lDStarted.Name = "lDStarted";
            this.lDStarted.Size = new System.Drawing.Size(111, 13);
            this.lDStarted.TabIndex = 5;
            this.lDStarted.Text = "---";
            this.lDStarted.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.ttHint.SetToolTip(this.lDStarted, "Status");
            // 
            // lDExpiry
            // 
            this.lDExpiry.Location = new System.Drawing.Point(3, 55);
            this.lDExpiry.Name = "lDExpiry";
            this.lDExpiry.Size = new System.Drawing.Size(111, 13);
            this.lDExpiry.TabIndex = 4;
            this.lDExpiry.Text = "---";
            this.lDExpiry.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.ttHint.SetToolTip(this.lDExpiry, "Calibration Expiration Date");
            // 
            // lDBattery
            // 
            this.lDBattery.Location = new System.Drawing.Point(3, 42);
            this.lDBattery.Name = "lDBattery";
            this.lDBattery.Size = new System.Drawing.Size(111, 13);
            this.lDBattery.TabIndex = 3;
            this.lDBattery.Text = "---";
            this.lDBattery.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.ttHint.SetToolTip(this.lDBattery, "Battery Level");
            // 
            // lDTemperature
            // 
            this.lDTemperature.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lDTemperature.Location = new System.Drawing.Point(3, 94);
            this.lDTemperature.Name = "lDTemperature";
            this.lDTemperature.Size = new System.Drawing.Size(111, 13);
            this.lDTemperature.TabIndex = 2;
            this.lDTemperature.Text = "---";
            this.lDTemperature.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.ttHint.SetToolTip(this.lDTemperature, "Current Temperature");
            // 
            // lDSerial
            // 
            this.lDSerial.Location = new System.Drawing.Point(3, 29);
            this.lDSerial.Name = "lDSerial";
            this.lDSerial.Size = new System.Drawing.Size(111, 13);
            this.lDSerial.TabIndex = 1;
            this.lDSerial.Text = "---";
            this.lDSerial.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.ttHint.SetToolTip(this.lDSerial, "Serial Number Of The Device");
            // 
            // lDType
            // 
            this.lDType.Location = new System.Drawing.Point(3, 16);
            this.lDType.Name = "lDType";
            this.lDType.Size = new System.Drawing.Size(111, 13);
            this.lDType.TabIndex = 0;
            this.lDType.Text = "---";
            this.lDType.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.ttHint.SetToolTip(this.lDType, "Type Of Device");
            // 
            // tTimer
            // 
            this.tTimer.Interval = 1000;
            this.tTimer.Tick += new System.EventHandler(this.tTimer_Tick);
            // 
            // ttHint
            // 
            this.ttHint.Popup += new System.Windows.Forms.PopupEventHandler(this.ttHint_Popup);
            // 
            // bwDownload
            // 
            this.bwDownload.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bwDownload_DoWork);
            this.bwDownload.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bwDownload_RunWorkerCompleted);
            // 
            // TSterilDiskInterface
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.gbInfo);
            this.Controls.Add(this.pbStatus);
            this.Name = "TSterilDiskInterface";
            this.Padding = new System.Windows.Forms.Padding(2);
            this.Size = new System.Drawing.Size(124, 334);
            this.Load += new System.EventHandler(this.TSterilDiskInterface_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pbStatus)).EndInit();
            this.gbInfo.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        public TSterilDiskInterface()
        {
            SDI = null;
            this.OldStatus = STATUS.STS_INVALID;
            this.Status = STATUS.STS_UNLINKED;
            ServingTimer = false;
            InitializeComponent();

            // Built after InitializeComponent because the progress bar it receives is created
            // there. It is handed to each logger found in WAIT_DEVICE.
            PI = new ProgressIndicator(this, this.pbProgress);
            // Starts the tick cycle as soon as the control is constructed.
            tTimer.Enabled = true;
            this.IdleOnlyCheck = false;
        }

        public TSterilDiskInterface( SolnoRel.device SDI )
        {
            this.SDI = SDI;
            this.OldStatus = STATUS.STS_INVALID;
            this.Status = STATUS.STS_UNLINKED;
            ServingTimer = false;
            InitializeComponent();

            PI = new ProgressIndicator(this, this.pbProgress);
            tTimer.Enabled = true;
            this.IdleOnlyCheck = false;
        }

        private void TSterilDiskInterface_Load(object sender, System.EventArgs e)
        {
            // Draws the UNLINKED layout once before the first tick.
            UpdateStatus();
        }

        public SolnoRel.device Device
        {
            get
            {
                return this.SDI;
            }
            set
            {
                this.SDI = value;
                // The new reader appears only after the next tick moves the status. This call
                // repaints only if the status changed or is IDLE.
                UpdateStatus();
            }

        }

        public STATUS GetCurrentStatus()
        {
            return this.Status;
        }

        /// <summary>
        /// Runs only from IDLE. Setting DOWNLOADING before the worker starts means the tick
        /// handler, which has no case for it, does not talk to the logger during the transfer. It
        /// also drops the interval back to one second.
        /// </summary>
        public void Download()
        {
            if( this.Status != STATUS.STS_IDLE )
                return;
            this.Status = STATUS.STS_DOWNLOADING;
            bwDownload.RunWorkerAsync();
        }

        private void bwDownload_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // Runs on a worker thread. With no logger, the result is false and nothing is
            // contacted.
            if( this.SDD == null )
                e.Result = false;
            else
                e.Result = this.SDD.download(false);
        }

        /// <summary>
        /// Requires a connected logger and a mission object, both set during connection. Any
        /// running mission is stopped first, then the mission is started and the logger's mission
        /// is read back. Null means no mission is known to have started; on success SDM holds the
        /// read-back mission.
        /// </summary>
        public PeltaVia.VelvirexMission Start()
        {
            if( SDD == null || SDM == null )
                return null;
            try
            {
                this.SDD.stopMission();
            }
            catch( Exception )
            { //nessuna missione da stoppare, non e' un problema
            }
            try
            {
                this.SDD.startMission(this.SDM);
            }
            catch( Exception )
            { //si e' verificato un errore, nessuna missione e' iniziata
                return null;
            }
            try
            {
                this.SDM = this.SDD.getMission();
            }
            catch( Exception )
            {
                return null;
            }
            return this.SDM;
        }

        /// <summary>
        /// True only when stopMission returned without throwing. Also false when no logger is
        /// connected.
        /// </summary>
        public bool Stop()
        {
            if( SDD == null )
                return false;
            try
            {
                this.SDD.stopMission();
                return true;
            }
            catch( Exception )
            {
                return false;
            }
        }

        /// <summary>
        /// Back on the UI thread, the reader serial replaces the "Downloading" title and polling
        /// resumes from IDLE, or from UNLINKED when the reader was dropped meanwhile.
        /// </summary>
        private void bwDownload_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            String Serial = "";
            if( SDI != null )
                SDI.GetSerialNumber( out Serial );
            gbInfo.Text = Serial;
            // The title is set here because the IDLE drawing case leaves gbInfo.Text as it is.
            this.Status = SDI != null ? STATUS.STS_IDLE : STATUS.STS_UNLINKED;
        }

        /// <summary>
        /// Empties every label and sets the battery and expiry colours back to black, so a red
        /// warning from an earlier logger does not carry over.
        /// </summary>
        void ClearStatus()
        {
            lDSerial.Text = "";
            lDType.Text = "";
            lDTemperature.Text = "";
            this.lDPressure.Text = "";
            lDBattery.ForeColor = System.Drawing.Color.Black;
            lDBattery.Text = "";
            lDExpiry.ForeColor = System.Drawing.Color.Black;
            lDExpiry.Text = "";
            lDStarted.Text = "";
            lDStep.Text = "";
        }

        /// <summary>
        /// Redraws when the status changed since the last draw, and on every call while IDLE so
        /// readings refresh. All exceptions are swallowed. Because OldStatus is assigned at the end
        /// of the try, a failed draw is repeated on the next call.
        /// </summary>
        void UpdateStatus()
        {
            try
            {
                if( this.Status != this.OldStatus || this.Status == STATUS.STS_IDLE )
                {
                    switch( this.Status )
                    {
                        case STATUS.STS_UNSUPPORTED:
                            gbInfo.Text = "DiskInterface ER";
                            pbStatus.Image = null;
                            ClearStatus();
                            break;
                        case STATUS.STS_UNLINKED:
                            gbInfo.Text = "DiskInterface";
                            pbStatus.Image = null;
                            ClearStatus();
                            break;
                        case STATUS.STS_LINKED:
                            if( SDI != null )
                            {
                                String Serial = "";
                                SDI.GetSerialNumber( out Serial );
                                gbInfo.Text = Serial;
                            }
                            pbStatus.Image = ilStatus.Images[0];
                            ClearStatus();
                            break;
                        // Clears the logger details and prompts for a logger, while the reader
                        // picture stays on screen.
                        case STATUS.STS_WAIT_DEVICE:
                            ClearStatus();
                            if( pbStatus.Image != ilStatus.Images[0] )
                                pbStatus.Image = ilStatus.Images[0];
                            this.lDType.Text = "Insert Device";
                            break;
                        case STATUS.STS_DEVICE_FOUND:
                            ClearStatus();
                            this.lDType.Text = "Connecting...";
                            break;
                        case STATUS.STS_DEVICE_CONNECTED:
                            // Without a logger nothing is drawn, yet OldStatus still records this
                            // status, so it is not drawn again until the status changes.
                            if( this.SDD == null )
                                break;
                            // Picks the picture by logger type. Pairs of types share an image, and
                            // any unlisted type gets index 1.
                            switch( this.SDD.type )
                            {
                                case PeltaVia.PeltaViaType.STERILCYL:
                                case PeltaVia.PeltaViaType.PASTEURCYL:
                                    pbStatus.Image = ilStatus.Images[2];
                                    break;
                                case PeltaVia.PeltaViaType.STERILCYLRADIO:
                                case PeltaVia.PeltaViaType.PASTEURCYLRADIO:
                                    pbStatus.Image = ilStatus.Images[3];
                                    break;
                                case PeltaVia.PeltaViaType.PRESSUREDISK:
                                    pbStatus.Image = ilStatus.Images[4];
                                    break;
                                case PeltaVia.PeltaViaType.STERILDISKJUMBO:
                                case PeltaVia.PeltaViaType.PASTEURDISKJUMBO:
                                    pbStatus.Image = ilStatus.Images[5];
                                    break;
                                case PeltaVia.PeltaViaType.PASTEURCYLJUMBO:
                                case PeltaVia.PeltaViaType.STERILCYLJUMBO:
                                    pbStatus.Image = ilStatus.Images[6];
                                    break;
                                default:
                                    pbStatus.Image = ilStatus.Images[1];
                                    break;
                            }
                            // Serial shown as ten digits with leading zeros, e.g. 1234 becomes
                            // 0000001234.
                            lDSerial.Text = this.SDD.serial.ToString( "0000000000" );
                            lDType.Text = this.SDD.type.ToString();
                            // An expiry date already in the past is shown in red.
                            if( this.SDD.E2Expiry < System.DateTime.Now )
                                lDExpiry.ForeColor = System.Drawing.Color.Red;
                            else
                                lDExpiry.ForeColor = System.Drawing.Color.Black;
                            lDExpiry.Text = this.SDD.E2Expiry.ToShortDateString();
                            // In Acquisition only when the flags are neither empty nor exactly
                            // FAST_START, and have neither the STOPPED nor the ENDED bit set.
                            // Anything else reads as Stopped.
                            if( (this.SDD.currentMission.flags != PeltaVia.MissionFlags.MISSION_NO_FLAG) &&
                                (this.SDD.currentMission.flags != PeltaVia.MissionFlags.FAST_START) &&
                                ((this.SDD.currentMission.flags & PeltaVia.MissionFlags.STOPPED) == PeltaVia.MissionFlags.MISSION_NO_FLAG) &&
                                ((this.SDD.currentMission.flags & PeltaVia.MissionFlags.ENDED) == PeltaVia.MissionFlags.MISSION_NO_FLAG))
                            {
                                lDStarted.Text = "In Acquisition";
                            }
                            else
                            {
                                lDStarted.Text = "Stopped";
                            }
                            // period is in seconds, split into d-h:m:s. E.g. 90061 gives 1 day
                            // with 3661 left, then 1 hour with 61 left, then 1 minute, and 90061 %
                            // 60 = 1 second, shown as 1-1:1.1 (d-h:m:s).
                            UInt32 days = this.SDD.currentMission.period / 86400U;
                            UInt32 hours = (this.SDD.currentMission.period - days * 86400U) / 3600;
                            UInt32 min = (this.SDD.currentMission.period - days * 86400U - hours * 3600U) / 60U;
                            UInt32 sec = this.SDD.currentMission.period % 60U;
                            lDStep.Text = days + "-" + hours + ":" + min + "." + sec + " (d-h:m:s)";
                            // Live readings are blanked here and filled in by the IDLE case.
                            lDTemperature.Text = "";
                            lDPressure.Text = "";
                            lDBattery.Text = "";
                            break;
                        // Reached on every call while IDLE, so each tick rewrites the readings
                        // from SDR and the last battery level.
                        case STATUS.STS_IDLE:
                            if( this.SDD == null || this.SDR == null )
                            {
                                lDTemperature.Text = "";
                                lDPressure.Text = "";
                                lDBattery.Text = "";
                            }
                            else
                            {
                                // A conversion that throws shows ---.--, and a channel error shows
                                // E followed by the error name. E.g. 21.5 °C shows as 21.50 °C.
                                if( this.SDR.error[0] == SolnoRel.TSC_error.NOERR )
                                {
                                    try
                                    {
                                        lDTemperature.Text = this.SDD.countsToCelsius( this.SDR.value[0] ).ToString( "##0.00 °C" );
                                    }
                                    catch( Exception )
                                    {
                                        lDTemperature.Text = "---.--";
                                    }
                                }
                                else
                                    lDTemperature.Text = "E " + this.SDR.error[0].ToString();

                                // Pressure is shown only for pressure disks. The conversion takes
                                // channel 1 counts plus the channel 0 temperature in kelvin and is
                                // shown to three decimals, e.g. 2.5 shows as 2.500 bar.
                                if( this.SDD is PeltaVia.PressureDiskDevice )
                                {
                                    if( this.SDR.error[1] == SolnoRel.TSC_error.NOERR )
                                    {
                                        try
                                        {
                                            lDPressure.Text = ((PeltaVia.PressureDiskDevice)this.SDD).countsToBAR( this.SDR.value[1], ((PeltaVia.PressureDiskDevice)this.SDD).countsToKelvin( this.SDR.value[0] ) ).ToString( "##0.000 bar" );
                                        }
                                        catch( Exception )
                                        {
                                            lDPressure.Text = "---.--";
                                        }
                                    }
                                    else
                                        lDPressure.Text = "E " + this.SDR.error[1].ToString();
                                }
                                else
                                {
                                    lDPressure.Text = "";
                                }

                                // A level of zero or less leaves the label untouched. E.g. 1.8
                                // shows 1.80 V in red. Once red, the label stays red until
                                // ClearStatus runs.
                                if( this.SDD.BatteryLevel > 0 )
                                {
                                    if( (this.SDD.BatteryLevel < 2) && (this.SDD.BatteryLevel > 0) )
                                        lDBattery.ForeColor = System.Drawing.Color.Red;
                                    lDBattery.Text = this.SDD.BatteryLevel.ToString( "0.00 V" );
                                }
                            }
                            break;
                        // Only the title changes; the labels keep their last values during the
                        // transfer.
                        case STATUS.STS_DOWNLOADING:
                            if( this.gbInfo.Text != "Downloading" )
                                this.gbInfo.Text = "Downloading";
                            break;
                    }
                    this.OldStatus = this.Status;
                }
            }
            catch( Exception )
            {
            }
        }

        /// <summary>
        /// Advances the state machine by at most one step per tick, then sets the interval and
        /// redraws.
        /// </summary>
        private void tTimer_Tick(object sender, System.EventArgs e)
        {
            if( ServingTimer )
                return;
            ServingTimer = true;
            // Losing the reader from any status, DOWNLOADING included, restarts at UNLINKED.
            if( SDI == null )
                this.Status = STATUS.STS_UNLINKED;
            switch( this.Status )
            {
                case STATUS.STS_UNLINKED:
                    if( SDI == null )
                        break;
                    string SN;
                    // A failed serial query drops the reader, so the next tick forces UNLINKED. An
                    // empty serial marks the reader UNSUPPORTED.
                    if( !SDI.GetSerialNumber( out SN ) )
                    {
                        SDI = null;
                        break;
                    }
                    if( SN == "" )
                        this.Status = STATUS.STS_UNSUPPORTED;
                    else
                        this.Status = STATUS.STS_LINKED;
                    break;
                case STATUS.STS_LINKED:
                    // The serial is queried again before looking for a logger, with the same
                    // outcomes as in UNLINKED.
                    if( !SDI.GetSerialNumber( out SN ) )
                    {
                        SDI = null;
                        break;
                    }
                    if( SN == "" )
                        this.Status = STATUS.STS_UNSUPPORTED;
                    else
                        this.Status = STATUS.STS_WAIT_DEVICE;
                    break;
                case STATUS.STS_WAIT_DEVICE:
                    try
                    {
                        // A failed signal closes and drops the reader.
                        if( !SDI.signal( false ) )
                        {
                            SDI.close();
                            SDI = null;
                            this.Status = STATUS.STS_UNLINKED;
                            break;
                        }
                        COM.setReaderPort( SDI );
                        SDD = PeltaVia.PeltaVia.GetPeltaVia( COM );
                        if( SDD != null )
                        {
                            this.SDR = SDD.getReadObject();
                            this.SDM = SDD.getMissionObject();
                            SDD.setCommunication( COM );
                            SDD.setProgress( PI );
                            // The read, mission and progress objects are bound before fastconnect.
                            // Only a logger that completed the handshake moves the state on to DEVICE_FOUND.
                            if( SDD.fastconnect() != -1 )
                                this.Status = STATUS.STS_DEVICE_FOUND;
                        }
                    }
                    catch( Exception Ex )
                    {
                        // A timeout keeps WAIT_DEVICE, so the next tick retries. Any other error
                        // goes back to LINKED, which queries the serial again first.
                        if( !(Ex is SolnoRel.errorTIMEOUT) )
                            this.Status = STATUS.STS_LINKED;
                    }
                    break;
                case STATUS.STS_DEVICE_FOUND:
                    // Retry counters start fresh for each newly found logger.
                    Idle_Counter = 0;
                    Idle_Retry = 0;
                    this.Status = STATUS.STS_DEVICE_CONNECTED;
                    break;
                case STATUS.STS_DEVICE_CONNECTED:
                    if( this.SDD == null )
                    {
                        this.Status = STATUS.STS_WAIT_DEVICE;
                        break;
                    }
                    // One reading is taken before IDLE. A timeout is tolerated while Idle_Retry is
                    // at most 1; other errors return to WAIT_DEVICE.
                    try
                    {
                        PeltaVia.VelvirexRead Read = SDD.getReadObject();
                        SDD.getCurrentRead( Read );
                        if( Read.error[0] != SolnoRel.TSC_error.INVALID )
                            this.SDR = Read;
                    }
                    catch( Exception Ex )
                    {
                        if( !(Ex is SolnoRel.errorTIMEOUT) || Idle_Retry > 1 )
                        {
                            this.Status = STATUS.STS_WAIT_DEVICE;
                            break;
                        }
                    }
                    this.Status = STATUS.STS_IDLE;
                    Idle_Counter = 0;
                    break;
                case STATUS.STS_IDLE:
                    if( this.SDD == null )
                    {
                        this.Status = STATUS.STS_WAIT_DEVICE;
                        break;
                    }
                    try
                    {
                        if( this.IdleOnlyCheck )
                        {
                            if( !this.SDD.Check() )
                                Idle_Retry++;
                        }
                        else
                            switch( Idle_Counter % 15 )
                            {
                                // With Idle_Counter taken modulo 15, count 0 takes a reading,
                                // count 8 reads the battery and the other 13 counts only check. At
                                // 5000 ms per tick that is one reading and one battery read every
                                // 75 seconds.
                                case 0:
                                    PeltaVia.VelvirexRead Read = this.SDD.getReadObject();
                                    this.SDD.getCurrentRead( Read );
                                    if( Read.error[0] != SolnoRel.TSC_error.INVALID )
                                        this.SDR = Read;
                                    break;
                                case 8:
                                    this.SDD.GetBatteryLevel();
                                    break;
                                default:
                                    if( !this.SDD.Check() )
                                        Idle_Retry++;
                                    break;
                            }
                    }
                    catch( Exception Ex )
                    {
                        // A timeout counts as a failure. Any other error drops to
                        // DEVICE_CONNECTED, which takes a fresh reading before returning to IDLE.
                        if( !(Ex is SolnoRel.errorTIMEOUT) )
                            this.Status = STATUS.STS_DEVICE_CONNECTED;
                        else
                            Idle_Retry++;
                    }
                    // The third failure since the logger was found sends the control back to
                    // WAIT_DEVICE.
                    if( Idle_Retry > 2 )
                        this.Status = STATUS.STS_WAIT_DEVICE;
                    Idle_Counter++;
                    break;
            }
            // Polling slows to every five seconds only while IDLE.
            if( this.Status != STATUS.STS_IDLE )
            {
                if( tTimer.Interval != 1000 )
                    tTimer.Interval = 1000;
            }
            else
            {
                if( tTimer.Interval != 5000 )
                    tTimer.Interval = 5000;
            }
            UpdateStatus();
            ServingTimer = false;
        }

        private void ttHint_Popup(object sender, System.Windows.Forms.PopupEventArgs e)
        {
            // Tooltips for labels that are hidden or empty are cancelled; other controls always
            // show theirs.
            if( !(e.AssociatedControl is Label) || ( ((System.Windows.Forms.Label)e.AssociatedControl).Visible && ((System.Windows.Forms.Label)e.AssociatedControl).Text != "" ) )
                return;
            e.Cancel = true;
        }

    }
}
