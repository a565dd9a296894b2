/*
 * Hosts one process control unit as a Windows Forms control. A 500 ms timer drains temperature
 * frames from a USB radio receiver, polls an optional pressure reader at a set rate, and feeds
 * both into a PROCESS whose minimum, maximum and F0 values drive the labels, the F0 colour panel
 * and the receiver LED. Toolbar buttons move the unit between stopped and running through Start
 * and Stop dialogs. Runs are saved and backed up under Root\Data, and a Data window shows the
 * graph. Settings are kept as setup.xml, which LoadFromConfiguration reads and SaveConfiguration
 * rewrites after setup, pairing changes or a rename, and the Serving flag plus pausing the timer
 * keep ticks and dialogs from running over each other.
 */
using System;
using System.IO;
using System.Xml;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using SECURITY;

namespace ProcessControlUnit
{
	public class ProcessControlUnit : UserControl, IDisposable
	{
        /// <summary>
        /// Set by the parameterised constructors before InitializeComponent and Init, so Init and
        /// UISetup already see the mode when they hide the pressure and F0 status panels in LITE
        /// mode.
        /// </summary>
        Security.PROGRAMMODE ProgramMode;
        /// <summary>
        /// True while a timer tick is running. The Start and Setup handlers return at once when it
        /// is set.
        /// </summary>
        bool Serving;
		/// <summary>
		/// Drives the button states in UISetup and the branch taken by each tick; Start sets
		/// RUNNING and EndProcess sets STOPPED.
		/// </summary>
		STATUS Status;
		/// <summary>
		/// Time of the last periodic backup; while running, a tick backs the process up once more
		/// than five minutes have passed since it.
		/// </summary>
		DateTime LastBackup;
		/// <summary>
		/// The Data window for the current process, or null. It is created lazily and thrown away
		/// whenever the process it shows is replaced or stopped.
		/// </summary>
		Data Graph;
		/// <summary>
		/// Folder of this unit; setup.xml is written here, and process files and backups go to its
		/// Data subfolder.
		/// </summary>
		public string Root;
		/// <summary>
		/// The paired radio receiver, or null when none is found. RadioCheck fills it from the
		/// saved ReceiverHID, and the timer keeps calling RadioCheck while it is null.
		/// </summary>
		Receiver Radio;
        bool ReadPressure;
		/// <summary>
		/// Seconds between pressure reads; a tick reads again only once more than this many seconds
		/// have passed since LastPressureTime.
		/// </summary>
		int PressureRate;
		/// <summary>
		/// Channel asked of the pressure reader; a negative value (Init uses -1) turns pressure
		/// polling off even when ReadPressure is true.
		/// </summary>
		int PressureChannel;
		C420 PressureReader;
        /// <summary>
        /// Time of the last pressure attempt. Start sets it one day back so the first tick of a run
        /// reads pressure at once.
        /// </summary>
        DateTime LastPressureTime;
        bool StartDevices;
        bool RecordData;
        bool StopDevices;
        bool DownloadRecordedData;
        bool PrintReportAfterStop;
		/// <summary>
		/// The setup read from setup.xml, passed to each RadioCheck so a lost receiver can be found
		/// again; null for units built without one, which then cannot search.
		/// </summary>
		PCUSetup PCUS;
		string CertificateDirectory;
		enum STATUS { STOPPED, RUNNING, ENDED };
		PROCESS Process;
		private System.ComponentModel.IContainer components = null;
		
		/// <summary>
		/// The LED is switched off and the HID handle closed, so the receiver is not left lit or
		/// held open after disposal, however the unit is disposed.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			if (disposing && Radio != null)
			{
				Radio.LED(0);
				Radio.Close();
				Radio = null;
			}
			base.Dispose(disposing);
		}
		
		#region Component Designer generated code
		
		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProcessControlUnit));
            this.ssStatus = new System.Windows.Forms.StatusStrip();
            this.tsslStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.tsslName = new System.Windows.Forms.ToolStripStatusLabel();
            this.tsslLastReceived = new System.Windows.Forms.ToolStripStatusLabel();
            this.tsToolbar = new System.Windows.Forms.ToolStrip();
            this.tsbStart = new System.Windows.Forms.ToolStripButton();
            this.tsbStop = new System.Windows.Forms.ToolStripButton();
            this.tsbData = new System.Windows.Forms.ToolStripButton();
            this.tsbSetup = new System.Windows.Forms.ToolStripButton();
            this.tsbArchive = new System.Windows.Forms.ToolStripButton();
            this.lProcessTitle = new System.Windows.Forms.Label();
            this.lMessage = new System.Windows.Forms.Label();
            this.ilMessage = new System.Windows.Forms.ImageList(this.components);
            this.pC = new System.Windows.Forms.Panel();
            this.lCVMin = new System.Windows.Forms.Label();
            this.lCVMax = new System.Windows.Forms.Label();
            this.lCValue = new System.Windows.Forms.Label();
            this.pP = new System.Windows.Forms.Panel();
            this.lPVMin = new System.Windows.Forms.Label();
            this.lPVMax = new System.Windows.Forms.Label();
            this.lPValue = new System.Windows.Forms.Label();
            this.pF = new System.Windows.Forms.Panel();
            this.lF0Unit = new System.Windows.Forms.Label();
            this.pFStatus = new System.Windows.Forms.Panel();
            this.lFValue = new System.Windows.Forms.Label();
            this.tTimer = new System.Windows.Forms.Timer(this.components);
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.tTip = new System.Windows.Forms.ToolTip(this.components);
            this.ssStatus.SuspendLayout();
            this.tsToolbar.SuspendLayout();
            this.pC.SuspendLayout();
            this.pP.SuspendLayout();
            this.pF.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // ssStatus
            // 
            this.ssStatus.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsslStatus,
            this.tsslName,
            this.tsslLastReceived});
            this.ssStatus.Location = new System.Drawing.Point(0, 332);
            this.ssStatus.Name = "ssStatus";
            this.ssStatus.RenderMode = System.Windows.Forms.ToolStripRenderMode.ManagerRenderMode;
            this.ssStatus.ShowItemToolTips = true;
            this.ssStatus.Size = new System.Drawing.Size(320, 24);
            this.ssStatus.SizingGrip = false;
            this.ssStatus.TabIndex = 0;
            this.ssStatus.Text = "Status";
            // 
            // tsslStatus
            // 
            this.tsslStatus.BorderSides = ToolStripStatusLabelBorderSides.All;
            this.tsslStatus.Name = "tsslStatus";
            this.tsslStatus.Size = new System.Drawing.Size(55, 19);
            this.tsslStatus.Text = "Stopped";
            this.tsslStatus.ToolTipText = "Process Control Status";
            // 
            // tsslName
            // 
            this.tsslName.Name = "tsslName";
            this.tsslName.Size = new System.Drawing.Size(122, 19);
            this.tsslName.Spring = true;
            this.tsslName.DoubleClickEnabled = true;
            this.tsslName.DoubleClick += new System.EventHandler(this.tsslName_DoubleClick);
            // 
            // tsslLastReceived
            // 
            this.tsslLastReceived.BorderSides = ToolStripStatusLabelBorderSides.All;
            this.tsslLastReceived.Name = "tsslLastReceived";
            this.tsslLastReceived.Size = new System.Drawing.Size(128, 19);
            this.tsslLastReceived.Text = "--:--:-- - ##########";
            this.tsslLastReceived.ToolTipText = "Last Trasmission Received Time";
            // 
            // tsToolbar
            // 
            this.tsToolbar.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.tsToolbar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbStart,
            this.tsbStop,
            this.tsbData,
            this.tsbSetup,
            this.tsbArchive});
            this.tsToolbar.Location = new System.Drawing.Point(0, 0);
            this.tsToolbar.Name = "tsToolbar";
            this.tsToolbar.Size = new System.Drawing.Size(320, 70);
            this.tsToolbar.TabIndex = 1;
            this.tsToolbar.Text = "Toolbar";
            // 
            // tsbStart
            // 
            this.tsbStart.Image = ((System.Drawing.Image)(resources.GetObject("tsbStart.Image")));
            this.tsbStart.ImageScaling = ToolStripItemImageScaling.None;
            this.tsbStart.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbStart.Name = "tsbStart";
            this.tsbStart.Size = new System.Drawing.Size(52, 67);
            this.tsbStart.Text = "Start";
            this.tsbStart.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tsbStart.ToolTipText = "Start Process";
            this.tsbStart.Click += new System.EventHandler(this.tsbStart_Click);
            // 
            // tsbStop
            // 
            this.tsbStop.Image = ((System.Drawing.Image)(resources.GetObject("tsbStop.Image")));
            this.tsbStop.ImageScaling = ToolStripItemImageScaling.None;
            this.tsbStop.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbStop.Name = "tsbStop";
            this.tsbStop.Size = new System.Drawing.Size(52, 67);
            this.tsbStop.Text = "Stop";
            this.tsbStop.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tsbStop.ToolTipText = "Stop Process";
            this.tsbStop.Click += new System.EventHandler(this.tsbStop_Click);
            // 
            // tsbData
            // 
            this.tsbData.Image = ((System.Drawing.Image)(resources.GetObject("tsbData.Image")));
            this.tsbData.ImageScaling = ToolStripItemImageScaling.None;
            this.tsbData.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbData.Name = "tsbData";
            this.tsbData.Size = new System.Drawing.Size(52, 67);
            this.tsbData.Text = "Data";
            this.tsbData.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tsbData.ToolTipText = "Show Data";
            this.tsbData.Click += new System.EventHandler(this.tsbData_Click);
            // 
            // tsbSetup
            // 
            this.tsbSetup.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbSetup.Image = ((System.Drawing.Image)(resources.GetObject("tsbSetup.Image")));
            this.tsbSetup.ImageScaling = ToolStripItemImageScaling.None;
            this.tsbSetup.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbSetup.Name = "tsbSetup";
            this.tsbSetup.Size = new System.Drawing.Size(52, 67);
            this.tsbSetup.Text = "Setup";
            this.tsbSetup.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tsbSetup.ToolTipText = "Setup configuration";
            this.tsbSetup.Click += new System.EventHandler(this.tsbSetup_Click);
            // 
            // tsbArchive
            // 
            this.tsbArchive.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbArchive.Image = ((System.Drawing.Image)(resources.GetObject("tsbArchive.Image")));
            this.tsbArchive.ImageScaling = ToolStripItemImageScaling.None;
            this.tsbArchive.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbArchive.Name = "tsbArchive";
            this.tsbArchive.Size = new System.Drawing.Size(52, 67);
            this.tsbArchive.Text = "Archive";
            this.tsbArchive.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tsbArchive.ToolTipText = "Show Archived Data";
            this.tsbArchive.Click += new System.EventHandler(this.tsbArchive_Click);
            // 
            // lProcessTitle
            // 
            this.lProcessTitle.BorderStyle = BorderStyle.Fixed3D;
            this.lProcessTitle.Dock = System.Windows.Forms.DockStyle.Top;
            this.lProcessTitle.Location = new System.Drawing.Point(0, 70);
            this.lProcessTitle.Name = "lProcessTitle";
            this.lProcessTitle.Size = new System.Drawing.Size(320, 32);
            this.lProcessTitle.TabIndex = 2;
            this.lProcessTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lMessage
            // 
            this.lMessage.BorderStyle = BorderStyle.Fixed3D;
            this.lMessage.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.lMessage.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lMessage.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lMessage.ImageList = this.ilMessage;
            this.lMessage.Location = new System.Drawing.Point(0, 300);
            this.lMessage.Name = "lMessage";
            this.lMessage.Size = new System.Drawing.Size(320, 32);
            this.lMessage.TabIndex = 3;
            this.lMessage.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.tTip.SetToolTip(this.lMessage, "Process Length And Number Of Temperature Readings");
            // 
            // ilMessage
            // 
            this.ilMessage.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilMessage.ImageStream")));
            this.ilMessage.TransparentColor = System.Drawing.Color.Transparent;
            this.ilMessage.Images.SetKeyName(0, "109_AllAnnotations_Info_24x24_72.png");
            this.ilMessage.Images.SetKeyName(1, "109_AllAnnotations_Warning_24x24_72.png");
            this.ilMessage.Images.SetKeyName(2, "009_HighPriority_24x24_72.png");
            // 
            // pC
            // 
            this.pC.BorderStyle = BorderStyle.Fixed3D;
            this.pC.Controls.Add(this.lCVMin);
            this.pC.Controls.Add(this.lCVMax);
            this.pC.Controls.Add(this.lCValue);
            this.pC.Dock = System.Windows.Forms.DockStyle.Top;
            this.pC.Location = new System.Drawing.Point(0, 102);
            this.pC.Name = "pC";
            this.pC.Size = new System.Drawing.Size(320, 66);
            this.pC.TabIndex = 4;
            // 
            // lCVMin
            // 
            this.lCVMin.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.lCVMin.Location = new System.Drawing.Point(226, 39);
            this.lCVMin.Name = "lCVMin";
            this.lCVMin.Size = new System.Drawing.Size(89, 23);
            this.lCVMin.TabIndex = 2;
            this.lCVMin.Text = "---.-- °C";
            this.lCVMin.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.tTip.SetToolTip(this.lCVMin, "Minimum Temperature Read");
            // 
            // lCVMax
            // 
            this.lCVMax.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.lCVMax.Location = new System.Drawing.Point(226, 0);
            this.lCVMax.Name = "lCVMax";
            this.lCVMax.Size = new System.Drawing.Size(89, 23);
            this.lCVMax.TabIndex = 1;
            this.lCVMax.Text = "---.-- °C";
            this.lCVMax.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.tTip.SetToolTip(this.lCVMax, "Maximum Temperature Read");
            // 
            // lCValue
            // 
            this.lCValue.Dock = System.Windows.Forms.DockStyle.Left;
            this.lCValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 24F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lCValue.Location = new System.Drawing.Point(0, 0);
            this.lCValue.Name = "lCValue";
            this.lCValue.Size = new System.Drawing.Size(220, 62);
            this.lCValue.TabIndex = 0;
            this.lCValue.Text = "---.-- °C";
            this.lCValue.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.tTip.SetToolTip(this.lCValue, "Last Temperature Read Over Minimum");
            // 
            // pP
            // 
            this.pP.BorderStyle = BorderStyle.Fixed3D;
            this.pP.Controls.Add(this.lPVMin);
            this.pP.Controls.Add(this.lPVMax);
            this.pP.Controls.Add(this.lPValue);
            this.pP.Dock = System.Windows.Forms.DockStyle.Top;
            this.pP.Location = new System.Drawing.Point(0, 168);
            this.pP.Name = "pP";
            this.pP.Size = new System.Drawing.Size(320, 66);
            this.pP.TabIndex = 5;
            // 
            // lPVMin
            // 
            this.lPVMin.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.lPVMin.Location = new System.Drawing.Point(226, 39);
            this.lPVMin.Name = "lPVMin";
            this.lPVMin.Size = new System.Drawing.Size(89, 23);
            this.lPVMin.TabIndex = 2;
            this.lPVMin.Text = "---.-- bar";
            this.lPVMin.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.tTip.SetToolTip(this.lPVMin, "Minimum Pressure Read");
            // 
            // lPVMax
            // 
            this.lPVMax.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.lPVMax.Location = new System.Drawing.Point(226, 0);
            this.lPVMax.Name = "lPVMax";
            this.lPVMax.Size = new System.Drawing.Size(89, 23);
            this.lPVMax.TabIndex = 1;
            this.lPVMax.Text = "---.-- bar";
            this.lPVMax.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.tTip.SetToolTip(this.lPVMax, "Maximum Pressure Read");
            // 
            // lPValue
            // 
            this.lPValue.Dock = System.Windows.Forms.DockStyle.Left;
            this.lPValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 24F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lPValue.Location = new System.Drawing.Point(0, 0);
            this.lPValue.Name = "lPValue";
            this.lPValue.Size = new System.Drawing.Size(220, 62);
            this.lPValue.TabIndex = 0;
            this.lPValue.Text = "---.-- bar";
            this.lPValue.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.tTip.SetToolTip(this.lPValue, "Pressure Read In bar");
            // 
            // pF
            // 
            this.pF.BorderStyle = BorderStyle.Fixed3D;
            this.pF.Controls.Add(this.lF0Unit);
            this.pF.Controls.Add(this.pFStatus);
            this.pF.Controls.Add(this.lFValue);
            this.pF.Dock = System.Windows.Forms.DockStyle.Top;
            this.pF.Location = new System.Drawing.Point(0, 234);
            this.pF.Name = "pF";
            this.pF.Size = new System.Drawing.Size(320, 66);
            this.pF.TabIndex = 6;
            // 
            // lF0Unit
            // 
            this.lF0Unit.AutoSize = true;
            this.lF0Unit.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lF0Unit.Location = new System.Drawing.Point(141, 22);
            this.lF0Unit.Name = "lF0Unit";
            this.lF0Unit.Size = new System.Drawing.Size(82, 25);
            this.lF0Unit.TabIndex = 2;
            this.lF0Unit.Text = "MM:SS";
            // 
            // pFStatus
            // 
            this.pFStatus.BackColor = System.Drawing.Color.LightGray;
            this.pFStatus.Location = new System.Drawing.Point(229, 3);
            this.pFStatus.Name = "pFStatus";
            this.pFStatus.Size = new System.Drawing.Size(84, 56);
            this.pFStatus.TabIndex = 1;
            this.tTip.SetToolTip(this.pFStatus, "F0 Status Indicator: Gray = Under Target, White = Pre Target Reached, Green = Tar" +
                    "get Reached");
            this.pFStatus.DoubleClick += new System.EventHandler(this.pFStatus_DoubleClick);
            // 
            // lFValue
            // 
            this.lFValue.Dock = System.Windows.Forms.DockStyle.Left;
            this.lFValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 24F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lFValue.Location = new System.Drawing.Point(0, 0);
            this.lFValue.Name = "lFValue";
            this.lFValue.Size = new System.Drawing.Size(135, 62);
			this.lFValue.TabIndex = 0;
            this.lFValue.Text = "--:--";
            this.lFValue.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.tTip.SetToolTip(this.lFValue, "F0 In Minutes And Seconds");
            // 
            // tTimer
            // 
            this.tTimer.Interval = 500;
            this.tTimer.Tick += new System.EventHandler(this.tTimer_Tick);
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // ProcessControlUnit
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.pF);
            this.Controls.Add(this.pP);
            this.Controls.Add(this.pC);
            this.Controls.Add(this.lMessage);
            this.Controls.Add(this.lProcessTitle);
            this.Controls.Add(this.tsToolbar);
            this.Controls.Add(this.ssStatus);
            this.Name = "ProcessControlUnit";
            this.Size = new System.Drawing.Size(320, 356);
            this.Load += new System.EventHandler(this.ProcessControlUnit_Load);
            this.ssStatus.ResumeLayout(false);
            this.ssStatus.PerformLayout();
            this.tsToolbar.ResumeLayout(false);
            this.tsToolbar.PerformLayout();
            this.pC.ResumeLayout(false);
            this.pP.ResumeLayout(false);
            this.pF.ResumeLayout(false);
            this.pF.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}

		#endregion
		
        /// <summary>
        /// Mirrors the status-strip name label and the control's Name; ToString and the saved
        /// configuration both use it.
        /// </summary>
        string Identity
        {
            get { return tsslName.Text; }
            set { tsslName.Text = value; this.Name = value; }
        }

        /// <summary>
        /// A running unit refuses to quit so an unfinished process is not dropped; stopped units
        /// always may.
        /// </summary>
        public bool CanQuit()
        {
		    if (Status == STATUS.RUNNING)
			    return false;
		    else
			    return true;
        }

        /// <summary>
        /// Resets every setting to its default. Identity is set before Root because Root is built
        /// from it, and UISetup runs while Process is still null, so the title is filled only by a
        /// later UISetup.
        /// </summary>
        private void Init()
        {
		    PCUS = null;
		    StartDevices = true;
		    RecordData = true;
		    StopDevices = true;
		    DownloadRecordedData = true;
		    ReadPressure = false;
		    PressureRate = 60;
		    PressureChannel = -1;
		    PrintReportAfterStop = false;
			LastPressureTime = DateTime.Now;
			Identity = "PCU";
			// Default root under the common application data folder; the constructors replace it
			// with their own folder.
			Root = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + Path.DirectorySeparatorChar + Application.CompanyName + Path.DirectorySeparatorChar + Identity;
			Status = STATUS.STOPPED;
			Process = null;
			Serving = false;
			UISetup();
			Radio = null;
			PressureReader = null;
			tTimer.Enabled = true;
			Process = new PROCESS();
			Graph = null;
			LastBackup = DateTime.Now;
            // LITE mode hides the pressure panel and the F0 status indicator for every unit,
            // whatever the setup says.
            if (ProgramMode == Security.PROGRAMMODE.LITE)
            {
			    pP.Visible = false;
			    pFStatus.Visible = false;
            }
        }

        public ProcessControlUnit()
		{
		    InitializeComponent();
            Init();
		}
		
		/// <summary>
		/// Builds a unit from explicit arguments. Root becomes Folder\Identity, but the last
		/// process is loaded from Folder\Data, not Root\Data; if loading fails an empty PROCESS is
		/// used.
		/// </summary>
		public ProcessControlUnit(string CertificateDirectory, string Folder, string Identity, C420 PressureReader, Security.PROGRAMMODE ProgramMode)
		{
            this.ProgramMode = ProgramMode;
            InitializeComponent();
            Init();
			this.PressureReader = PressureReader;
			Process = PROCESS.Load(Folder + Path.DirectorySeparatorChar + "Data" + Path.DirectorySeparatorChar + "LastProcess.xml");
			if (Process == null)
				Process = new PROCESS();
			this.Identity = Identity;
			Root = Folder + Path.DirectorySeparatorChar + Identity;
			this.CertificateDirectory = CertificateDirectory;
		}
		
		/// <summary>
		/// Builds a unit from a saved setup. Root is the folder itself, so LastProcess.xml comes
		/// from Root\Data. The receiver is then looked up from the saved HID description, and an
		/// error mark is shown when it cannot be found.
		/// </summary>
		public ProcessControlUnit(string CertificateDirectory, string Folder, PCUSetup PCUS, Security.PROGRAMMODE ProgramMode)
		{
            this.ProgramMode = ProgramMode;
            InitializeComponent();
            Init();
			Process = PROCESS.Load(Folder + Path.DirectorySeparatorChar + "Data" + Path.DirectorySeparatorChar + "LastProcess.xml");
			if (Process == null)
				Process = new PROCESS();
			StartDevices = PCUS.StartDevices;
			RecordData = PCUS.RecordData;
			StopDevices = PCUS.StopDevices;
			DownloadRecordedData = PCUS.DownloadRecordedData;
			ReadPressure = PCUS.ReadPressure;
			PressureRate = PCUS.PressureRate;
			PressureChannel = PCUS.PressureChannel;
			PrintReportAfterStop = PCUS.PrintReportAfterStop;
			Identity = PCUS.Identity;
			Root = Folder;
			this.CertificateDirectory = CertificateDirectory;
			this.PCUS = PCUS;
			RadioCheck(PCUS);
			if (Radio == null)
				errorProvider1.SetError(lCValue, "No Radio Found. Check Radio Or Click Setup To Fix.");
		}
		
		public void SetPressureReader(C420 PressureReader)
		{
			this.PressureReader = PressureReader;
		}
		
		/// <summary>
		/// Writes the current settings and receiver pairing to Folder\setup.xml, overwriting any
		/// earlier file. It returns false only when the folder cannot be created; serializer or
		/// file errors are not caught, though the writer is still disposed.
		/// </summary>
		public bool SaveConfiguration(string Folder)
		{
			PCUSetup S = new PCUSetup();
			S.Identity = Identity;
			S.StartDevices = StartDevices;
			S.RecordData = RecordData;
			S.StopDevices = StopDevices;
			S.DownloadRecordedData = DownloadRecordedData;
			S.ReadPressure = ReadPressure;
			S.PressureRate = PressureRate;
			S.PressureChannel = PressureChannel;
			S.PrintReportAfterStop = PrintReportAfterStop;
			// Receiver fields are written only when a receiver with a handle exists, so a unit
			// without one saves no ReceiverHID and RadioCheck will not search for it on a later
			// load.
			if (Radio != null && Radio.usbhid != null)
			{
				if (Radio.usbhid.IsClosed())
					Radio.usbhid.reopen();
				S.ReceiverHID = Radio.usbhid.ToString();
				S.ReceiverPairing = Radio.PairingMode;
				S.ReceiverPaired = Radio.Paired;
			}
			try
			{
				if (!Directory.Exists(Folder))
					Directory.CreateDirectory(Folder);
			}
			catch (Exception)
			{
				return false;
			}
			string fileName = Folder + Path.DirectorySeparatorChar + "setup.xml";
			TextWriter writer = new StreamWriter(fileName);
			try
			{
				System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(PCUSetup));
				serializer.Serialize(writer, S);
			}
			finally
			{
				if (writer != null)
				    writer.Dispose();
			}

			return true;
		}
		
		/// <summary>
		/// Returns null when setup.xml is missing or deserialises to null; malformed XML throws out
		/// of this method. The Data folder is created up front because runs are saved and backed up
		/// there.
		/// </summary>
		public static ProcessControlUnit LoadFromConfiguration(string CertificateDirectory, string Folder, Security.PROGRAMMODE ProgramMode)
		{
			string fileName = Folder + Path.DirectorySeparatorChar + "setup.xml";
			if (!File.Exists(fileName))
				return null;
			PCUSetup S;
			TextReader reader = new StreamReader(fileName);
			try
			{
				System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(PCUSetup));
				S = (PCUSetup)serializer.Deserialize(reader);
				if (S == null)
				    return null;
			}
			finally
			{
				if (reader != null)
				    reader.Dispose();
			}
			ProcessControlUnit pcu = new ProcessControlUnit(CertificateDirectory, Folder, S, ProgramMode);
			if (!Directory.Exists(pcu.Root + "\\Data"))
			    Directory.CreateDirectory(pcu.Root + "\\Data");
			return pcu;
		}
		
		public override string ToString()
		{
			return Identity;
		}
		
		/// <summary>
		/// Works in two steps. First it checks the current receiver, reopening its handle and
		/// dropping it when no serial number can be read. Then, if no receiver is left and a saved
		/// ReceiverHID is non-empty, it scans every HID device for one whose vendor, product and
		/// description match.
		/// </summary>
		private void RadioCheck(PCUSetup pcus)
		{
			if (Radio != null && Radio.usbhid != null)
			{
				if (Radio.usbhid.IsClosed())
					Radio.usbhid.reopen();
				if (Radio.usbhid.GetSerialNumberString() == null)
				{
					Radio.usbhid.close();
					Radio = null;
				}
			}
			if (Radio == null || Radio.usbhid == null)
			{
				Radio = null;
				if (pcus != null && pcus.ReceiverHID != "")
				{
					string[] hid = USBHID.USB_HID.getHidDevices();
					for (int i = 0; i < hid.Length; i++)
					{
						USBHID.USB_HID usbhid = USBHID.USB_HID.getDeviceFile(hid[i]);
						USBHID.HIDD_ATTRIBUTES attributes = usbhid.getHidAttributes();
						// The product ID is the 0xFDFB that Setup lists, and the string compared
						// here must match the USB_HID ToString saved in SaveConfiguration, or a
						// saved receiver is never found again.
						if (attributes.VendorID == 0x04D8 && attributes.ProductID == 0xFDFB && pcus.ReceiverHID == "Radio receiver (" + usbhid.GetManufacturerString() + "/" + usbhid.GetProductString() + ": " + usbhid.GetSerialNumberString() + ")" )
						{
							// Every probed handle is closed, the matching one included, before it
							// is wrapped in a Receiver.
							usbhid.close();
							Radio = new Receiver(usbhid);
							break;
						}
						else
						    usbhid.close();
					}
					// A receiver that is found again gets the saved pairing mode and paired list
					// back, so pairing survives a reconnect.
					if (Radio != null)
					{
						Radio.Mode = Receiver.MODE.PAIRED;
						Radio.PairingMode = pcus.ReceiverPairing;
						Radio.Paired = pcus.ReceiverPaired;
					}
				}
			}
		}
		
		/// <summary>
		/// Brings the title, pressure panel and toolbar into line with Status. It can be called
		/// again at any time, because the height changes only when pressure visibility actually
		/// changes.
		/// </summary>
		private void UISetup()
		{
            if (Process != null)
			    lProcessTitle.Text = Process.Name;
			
			// The control grows or shrinks by the height of the pressure panel only when
			// visibility is about to change. This stops the height from being adjusted twice for
			// the same state. In LITE mode the pressure panel stays hidden even when ReadPressure
			// is set.
			bool showPressure = ReadPressure && (ProgramMode != Security.PROGRAMMODE.LITE);
			if (pP.Visible != showPressure)
			{
				if (showPressure)
				    Height += pP.Height;
				else
				    Height -= pP.Height;
				pP.Visible = showPressure;
			}
			
			switch(Status)
			{
				// Data needs a loaded temperature list; Archive and Setup are enabled only when
				// stopped, so the process and settings cannot change during a run.
				case STATUS.STOPPED:
					tsslStatus.Text = "Stopped";
					tsbStart.Enabled = true;
					tsbStop.Enabled = false;
					if (Process == null || Process.Temperatures == null)
					    tsbData.Enabled = false;
					else
					    tsbData.Enabled = true;
					tsbArchive.Enabled = true;
					tsbSetup.Enabled = true;
					break;
				case STATUS.RUNNING:
					tsslStatus.Text = "Running";
					tsbStart.Enabled = false;
					tsbStop.Enabled = true;
					tsbData.Enabled = true;
					tsbArchive.Enabled = false;
					tsbSetup.Enabled = false;
					break;
				case STATUS.ENDED:
					tsslStatus.Text = "Stopped";
					tsbStart.Enabled = true;
					tsbStop.Enabled = false;
					tsbData.Enabled = true;
					tsbArchive.Enabled = false;
					tsbSetup.Enabled = false;
					break;
			}
		}
		
        /// <summary>
        /// Starts a run. It first needs a receiver, then the Start dialog, with the timer paused so
        /// no frames are drained while the dialog is open.
        /// </summary>
        private void tsbStart_Click(object sender, EventArgs e)
		{
			errorProvider1.Clear();
			RadioCheck(PCUS);
			if (Radio == null)
			{
				errorProvider1.SetError(lCValue, "No Radio Defined Click Setup To Fix.");
				return;
			}
			// Only a tick on this same thread can clear Serving, so waiting for it would never end.
			if (Serving)
			    return;
			tTimer.Enabled = false;
			Start s = new Start(Process, StartDevices, ProgramMode, RecordData);
			if (s.ShowDialog() != DialogResult.OK)
			{
			    tTimer.Enabled = true;
			    return;
			}
			bool saveconfiguration = false;
			Radio.Mode = Receiver.MODE.PAIRED;
			// A non-zero id from the dialog pairs the receiver to that one transmitter. The setup
			// is saved only when the paired list changes: with Paired [5], choosing 5 saves
			// nothing, and choosing 7 makes it [7] and saves. Zero switches to LIST mode instead.
			if (s.Paired != 0)
			{
				Radio.PairingMode = Receiver.PAIRING.START;
				if (!(Radio.Paired.Count == 1 && Radio.Paired[0] == s.Paired))
				{
					Radio.Paired.Clear();
					Radio.Paired.Add(s.Paired);
					saveconfiguration = true;
				}
			}
			else
			{
				Radio.PairingMode = Receiver.PAIRING.LIST;
			}
			if (saveconfiguration)
			    SaveConfiguration(Root);
			Process.Start();
			if (Graph != null)
			{
				Graph.Close();
				Graph.Dispose();
				Graph = null;
			}
			// Clearing the Tags makes the first accepted reading of the new run refill the min and
			// max labels, since Add compares against the Tag.
			lCVMax.Tag = null;
			lCVMax.Text = "---.-- °C";
			lCVMin.Tag = null;
			lCVMin.Text = "---.-- °C";
			lPVMax.Tag = null;
			lPVMax.Text = "---.-- bar";
			lPVMin.Tag = null;
			lPVMin.Text = "---.-- bar";
			pC.BackColor = Control.DefaultBackColor;
			UpdateF0();
			tTimer.Enabled = true;
			LastBackup = DateTime.Now;
			// Backdated a day so the elapsed-seconds test in the tick passes at once and pressure
			// is read on the first tick.
			LastPressureTime = DateTime.Now.AddDays(-1);
			Status = STATUS.RUNNING;
			UISetup();
		}
		
		/// <summary>
		/// Shared by a manual stop and by the tick when the maximum duration passes. Both stop and
		/// save the process first, then call this to switch the LED off, open the Data window, and
		/// print when more than two readings exist and printing after stop is set.
		/// </summary>
		private void EndProcess()
		{
			Status = STATUS.STOPPED;
			if (Radio != null)
			{
				Radio.LED(0);
				if (pFStatus.BackColor != Color.LightGray)
				    pFStatus.BackColor = Color.LightGray;
			}
			UISetup();
			if (Graph == null)
			    Graph = new Data(Identity, Process, CertificateDirectory, ProgramMode);
			if (!Graph.Visible)
			    Graph.Show();
			Graph.AddData2Graph();
			if (PrintReportAfterStop && Process.Temperatures.Count > 2)
			    Graph.PrintReport();
		}

        /// <summary>
        /// Asks for confirmation and runs the Stop dialog. Cancelling either leaves the run going;
        /// otherwise the process is stopped and saved to Root\Data before EndProcess.
        /// </summary>
        private void tsbStop_Click(object sender, EventArgs e)
		{
			if (MessageBox.Show("Do you really want to stop process ?", "User Request", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
			    return;
			Stop s = new Stop(Process, StopDevices, ProgramMode, DownloadRecordedData);
			if (s.ShowDialog() != DialogResult.OK)
			    return;
			Process.Stop();
			Process.Save(Root + "\\Data");
			// The Data window only appends; downloaded readings sit between those it has drawn.
			if (Graph != null)
			    Graph.Dispose();
			Graph = null;
			EndProcess();
		}
		
		/// <summary>
		/// Applies the Setup dialog. The timer is paused while it is open, and is running again on
		/// every way out of the method.
		/// </summary>
		private void tsbSetup_Click(object sender, EventArgs e)
		{
			if (Serving)
			    return;
			tTimer.Enabled = false;
			Setup S = new Setup(Radio, StartDevices, StopDevices, ReadPressure, PressureRate, PressureChannel, PressureReader, PrintReportAfterStop, ProgramMode, RecordData, DownloadRecordedData);
			if (S.ShowDialog() != DialogResult.OK)
			{
			    tTimer.Enabled = true;
			    return;
			}
			// The dialog may replace the receiver. If no receiver is left, the method returns
			// before any settings are applied, and the timer runs on to look for one.
			Radio = S.Radio;
			errorProvider1.Clear();
			RadioCheck(PCUS);
			if (Radio == null)
			{
				errorProvider1.SetError(lCValue, "No Radio Defined Click Setup To Fix.");
				tTimer.Enabled = true;
				return;
			}
			// Settings are read straight from the dialog's controls, then saved to Root and shown
			// through UISetup.
			StartDevices = S.cbStartDevices.Checked;
			RecordData = S.cbRecordData.Checked;
			StopDevices = S.cbStopDevices.Checked;
			DownloadRecordedData = S.cbDownloadRecordedData.Checked;
			ReadPressure = S.cReadPressure.Checked;
			PressureRate = (int)S.nudPressureRate.Value;
			PressureChannel = (int)S.nudPressureChannel.Value;
			PrintReportAfterStop = S.cPrintReportAfterStop.Checked;
			SaveConfiguration(Root);
			UISetup();
			tTimer.Enabled = true;
		}
        
		/// <summary>
		/// Stopped units show the placeholder, grey and LED 0. Running units compare F0 with Target
		/// and PreTarget, for example with Target 12 and PreTarget 2: F0 9 gives grey and LED 0, F0
		/// 10.5 gives white and LED 2 since 12.5 is at least 12, and F0 12 gives green and LED 1.
		/// </summary>
		private void UpdateF0()
		{
		    if (Status == STATUS.STOPPED)
		    {
		        if (lFValue.Text != "--:--")
			        lFValue.Text = "--:--";
			    if (pFStatus.BackColor != Color.LightGray)
			        pFStatus.BackColor = Color.LightGray;
				if (Radio != null)
				    Radio.LED(0);
			}
			else
			{
				F0Helper F = new F0Helper(Process.F0);
				if (lFValue.Text != F.ToString())
				    lFValue.Text = F.ToString();
				if (Process.F0 >= Process.Target)
				{
					if (pFStatus.BackColor != Color.LightGreen)
					    pFStatus.BackColor = Color.LightGreen;
					if (Radio != null)
					    Radio.LED(1);
				}
				else if (Process.F0 + Process.PreTarget >= Process.Target)
				{
					if (pFStatus.BackColor != Color.White)
					    pFStatus.BackColor = Color.White;
					if (Radio != null)
					    Radio.LED(2);
				}
				else
				{
					if (pFStatus.BackColor != Color.LightGray)
					    pFStatus.BackColor = Color.LightGray;
					if (Radio != null)
					    Radio.LED(0);
				}
			}
		}
		
		/// <summary>
		/// Cycles the indicator and LED by hand, grey to white to green and back, using the same
		/// colour and LED pairs as UpdateF0; it does nothing unless the receiver handle is open.
		/// </summary>
		private void pFStatus_DoubleClick(object sender, EventArgs e)
		{
			if (Radio != null && Radio.usbhid != null && !Radio.usbhid.IsClosed())
			{
				if (pFStatus.BackColor == Color.LightGray)
				{
					Radio.LED(2);
					pFStatus.BackColor = Color.White;
				}
				else if (pFStatus.BackColor == Color.White)
				{
					Radio.LED(1);
					pFStatus.BackColor = Color.LightGreen;
				}
				else if (pFStatus.BackColor == Color.LightGreen)
				{
					Radio.LED(0);
					pFStatus.BackColor = Color.LightGray;
				}
			}
		}

        /// <summary>
        /// Handles one receiver frame. Frames not matching endpoint 0, family 2, type 0 are dropped
        /// before anything on screen changes.
        /// </summary>
        private void Add(Receiver.ReceiveRebuild rb)
		{
			if (!(rb.endpoint == 0 && rb.family == 2 && rb.type == 0))
			    return;
			ushort id = rb.id;
			uint serial = rb.serial;
			tsslLastReceived.Text = rb.when.ToLongTimeString() + "-" + serial;
			// A non-zero byte at index 2 marks an error frame: the 32-bit value at offset 14 is
			// shown with an E prefix, the status text turns red, and no temperature is taken.
			if (rb.data[2] != 0)
			{
			    uint ErrorCode = BitConverter.ToUInt32(rb.data, 14);
				lCValue.Text = "E " + ErrorCode;
				if (tsslLastReceived.ForeColor != Color.Red)
				    tsslLastReceived.ForeColor = Color.Red;
			    return;
			}
			// Colours the status text by the frame's expiry: past gives light salmon, under 30
			// days ahead gives light yellow (10 days ahead, for example), otherwise black.
			DateTime dead = rb.expiry;
			if (DateTime.Now > dead)
			{
			    if (tsslLastReceived.ForeColor != Color.LightSalmon)
				    tsslLastReceived.ForeColor = Color.LightSalmon;
			}
			else if ((dead - DateTime.Now).TotalDays < 30)
			{
			    if (tsslLastReceived.ForeColor != Color.LightYellow)
				    tsslLastReceived.ForeColor = Color.LightYellow;
			}
			else
			{
			    if (tsslLastReceived.ForeColor != Color.Black)
				    tsslLastReceived.ForeColor = Color.Black;
			}
			float temperature = float.NaN;
			// The loop body runs at most once. It reads the float at offset 19 only when byte 3 is
			// above 18; with byte 3 at 18 or less the temperature stays NaN and the frame changes
			// nothing more.
			for (uint i = 18; i < rb.data[3]; i++)
			{
				temperature = BitConverter.ToSingle(rb.data, (int)(i + 1));
				break;
			}
			if (!float.IsNaN(temperature))
			{
				// Subtracting 273.15 turns the received kelvin value into degrees Celsius.
				temperature = temperature - 273.15f;
				lCValue.Text = temperature.ToString("##0.00 °C");
				// Add current temperature
				if (Status == STATUS.RUNNING && Process != null)
				{
					// A non-null result means the process took the reading: the graph grows, the
					// min and max labels refresh only when their values changed, and the panel
					// shows pale red below the cutoff and light green at or above it. A null
					// result turns the panel light blue.
					if (Process.AddTemperature(rb.when, temperature, serial, dead, id) != null)
					{
						if (Graph != null && Graph.Visible)
						    Graph.AddData2Graph();
						if (!(lCVMax.Tag is TREAD && ((TREAD)lCVMax.Tag).Temperature == Process.TMax.Temperature))
						{
							lCVMax.Tag = new TREAD(Process.TMax.When, Process.TMax.Temperature, Process.TMax.F0);
							lCVMax.Text = ((TREAD)lCVMax.Tag).Temperature.ToString("##0.00 °C");
						}
						if (!(lCVMin.Tag is TREAD && ((TREAD)lCVMin.Tag).Temperature == Process.TMin.Temperature))
						{
							lCVMin.Tag = new TREAD(Process.TMin.When, Process.TMin.Temperature, Process.TMin.F0);
							lCVMin.Text = ((TREAD)lCVMin.Tag).Temperature.ToString("##0.00 °C");
						}
						UpdateF0();
						if (temperature < Process.Cutoff)
						{
						    if (pC.BackColor != Color.FromArgb(0xFF, 0xFA, 0xFA))
							    pC.BackColor = Color.FromArgb(0xFF, 0xFA, 0xFA);
						}
						else
						{
						    if (pC.BackColor != Color.LightGreen)
							    pC.BackColor = Color.LightGreen;
						}
					}
					else
					{
						if (pC.BackColor != Color.LightBlue)
						    pC.BackColor = Color.LightBlue;
					}
				}
				else
				{
					if (pC.BackColor != Control.DefaultBackColor)
					    pC.BackColor = Control.DefaultBackColor;
				}
			}
		}

		/// <summary>
		/// Shows one pressure reading. NaN turns the panel light salmon; during a run, an accepted
		/// reading updates the graph and the min and max labels, and a rejected one turns the panel
		/// light blue.
		/// </summary>
		private void Add(PREAD P)
		{
			if (!double.IsNaN(P.pressure))
			{
				lPValue.Text = P.pressure.ToString("##0.00 bar");
				if (Status == STATUS.RUNNING && Process != null)
				{
					if (Process.AddPressure(P) != null)
					{
						if (pP.BackColor != Control.DefaultBackColor)
						    pP.BackColor = Control.DefaultBackColor;
						if (Graph != null && Graph.Visible)
						    Graph.AddData2Graph();
						if (!(lPVMax.Tag is PREAD && ((PREAD)lPVMax.Tag).pressure == Process.PMax.pressure))
						{
							lPVMax.Tag = new PREAD(Process.PMax.when, Process.PMax.pressure);
							lPVMax.Text = ((PREAD)lPVMax.Tag).pressure.ToString("##0.00 bar");
						}
						if (!(lPVMin.Tag is PREAD && ((PREAD)lPVMin.Tag).pressure == Process.PMin.pressure))
						{
							lPVMin.Tag = new PREAD(Process.PMin.when, Process.PMin.pressure);
							lPVMin.Text = ((PREAD)lPVMin.Tag).pressure.ToString("##0.00 bar");
						}
					}
					else
					{
						if (pP.BackColor != Color.LightBlue)
						    pP.BackColor = Color.LightBlue;
					}
				}
				else
				{
					if (pP.BackColor != Control.DefaultBackColor)
					    pP.BackColor = Control.DefaultBackColor;
				}
			}
			else
			{
				if (pP.BackColor != Color.LightSalmon)
					pP.BackColor = Color.LightSalmon;
			}
		}

		private void tTimer_Tick(object sender, EventArgs e)
		{
			// The Serving flag stops a tick from running while another is still in progress, for
			// example while a modal dialog pumps messages. It is cleared at the end even when the
			// tick throws, or every later tick would return at once.
			if (Serving)
			    return;
			Serving = true;
			try
			{
				// Frames are drained only when Handle reports a positive result, and the whole
				// inbox is emptied in one tick.
				if (Radio != null && Radio.Handle() > 0)
				{
					while (Radio.Inbox.Count > 0)
					    Add((Receiver.ReceiveRebuild)Radio.Inbox.Dequeue());
				}
				if (Radio != null)
				{
					// A receiver that lost its device handle is flagged and searched for again;
					// RadioCheck drops it first, so the next ticks take the search branch below.
					if (Radio.usbhid == null)
					{
						errorProvider1.SetError(lCValue, "No Radio Found. Check Radio Or Click Setup To Fix.");
						RadioCheck(PCUS);
					}
				}
				else
				{
					RadioCheck(PCUS);
					// Clear removes every error mark on the control, the pressure reader's
					// included.
					if (Radio != null && Radio.usbhid != null)
					    errorProvider1.Clear();
				}
				// Read pressure rate seconds
				if (ReadPressure && PressureChannel >= 0)
				{
					if (PressureReader != null)
					{
						// A disconnected reader is searched for on each tick. The wait cursor is
						// reset in both the normal and the failure path, and a failure only sets
						// an error mark.
						if (!PressureReader.isConnected)
						{
	                        USBHID.USB_HID d = C420.Find();
							if (d == null)
							{
								this.errorProvider1.SetError(this.lPValue, "No Pressure Reader Found. Check Pressure Reader Or Click Setup To Fix.");
							}
							else
							{
								try
								{
									this.Cursor = Cursors.WaitCursor;
									PressureReader.connect(d);
									if (PressureReader.isConnected)
									    PressureReader.GetCalibration();
									this.Cursor = Cursors.Default;
								}
								catch (Exception ex)
								{
									this.Cursor = Cursors.Default;
									this.errorProvider1.SetError(this.lPValue, ex.Message);
								}
							}
						}
						else
						{
							if ((DateTime.Now - LastPressureTime).TotalSeconds > PressureRate)
							{
								C420_MESSAGE_VALUES request = new C420_MESSAGE_VALUES();
								request.data[2] = (byte)PressureChannel;
								C420_MESSAGE M = PressureReader.usbSendAndWait(request);
								// A failed read still moves LastPressureTime, so with PressureRate
								// 60 a failure at 10:00:00 is not retried before 10:01:00. A reply
								// of another message type leaves it as it was, so the read is
								// tried again on the next tick.
								if (M == null)
								{
									this.errorProvider1.SetError(this.lPValue, "Can Not Read Pressure. Check Pressure Reader And Connections.");
									LastPressureTime = DateTime.Now;
								}
								else if (M is C420_MESSAGE_VALUES)
								{
									if (Process != null)
									    Add(new PREAD(DateTime.Now, PressureReader.Counts2Pressure(PressureChannel, ((C420_MESSAGE_VALUES)M).raw)));
									LastPressureTime = DateTime.Now;
								}
							}
						}
					}
				}
				switch(Status)
				{
					case STATUS.STOPPED:
						if (lMessage.Text != string.Empty)
						    lMessage.Text = string.Empty;
					    break;
					case STATUS.RUNNING:
						// Elapsed time and reading count, for example one hour, two minutes and
						// three seconds with 42 readings gives "00.01:02:03 - #°C 42".
						String S = (DateTime.Now - Process.Started).ToString(@"dd\.hh\:mm\:ss") + " - #°C " + Process.Temperatures.Count.ToString();
						if (lMessage.Text != S)
						    lMessage.Text = S;
						// A maximum duration of zero or less turns the automatic stop off; past
						// it, the run is stopped and saved as if Stop had been pressed.
						if ((Process.MaximumDuration.TotalSeconds > 0) && (DateTime.Now - Process.Started).TotalSeconds > Process.MaximumDuration.TotalSeconds)
						{
						    Process.Stop();
							Process.Save(Root + "\\Data");
							EndProcess();
						}
						if ((DateTime.Now - LastBackup).TotalMinutes > 5)
						{
						    LastBackup =  DateTime.Now;
						    Process.Backup(Root + "\\Data");
						}
						break;
					case STATUS.ENDED:
						String S2 = (Process.Stopped - Process.Started).ToString(@"dd\.hh\:mm\:ss") + " - #°C " + Process.Temperatures.Count.ToString();
						if (lMessage.Text != S2)
						    lMessage.Text = S2;
		                 break;
				}
			}
			finally
			{
				Serving = false;
			}
		}

        /// <summary>
        /// Reuses the open Data window when there is one. Data is added only when the window is
        /// first shown, and the window is then brought to focus.
        /// </summary>
        private void tsbData_Click(object sender, EventArgs e)
		{
			if (Graph == null)
				Graph = new Data(Identity, Process, CertificateDirectory, ProgramMode);
			if (!Graph.Visible)
			{
				Graph.Show();
				Graph.AddData2Graph();
			}
			Graph.Focus();
		}
		
		/// <summary>
		/// Replaces the current process with an archived file from Root\Data, or with an empty
		/// PROCESS if loading fails. The old Data window is discarded so the new one shows the
		/// loaded data.
		/// </summary>
		private void tsbArchive_Click(object sender, EventArgs e)
		{
			OpenFileDialog openFileDialog = new OpenFileDialog();
			openFileDialog.CheckFileExists = true;
			openFileDialog.CheckPathExists = true;
			openFileDialog.DefaultExt = "xml";
			openFileDialog.FileName = "*.xml";
			openFileDialog.Filter = "process files (*.xml)|*.xml";
			openFileDialog.FilterIndex = 1;
			openFileDialog.InitialDirectory = Root + "\\Data";
			openFileDialog.Multiselect = false;
			openFileDialog.RestoreDirectory = true;
			if (openFileDialog.ShowDialog() != DialogResult.OK)
			    return;
			Process = PROCESS.Load(openFileDialog.FileName);
			if (Process == null)
			    Process = new PROCESS();
			if (Graph != null)
			{
				Graph.Close();
				Graph.Dispose();
				Graph = null;
			}
			UISetup();
			tsbData_Click(null, null);
		}
		
		/// <summary>
		/// A name is accepted when it is 1 to 250 characters long, holds no invalid file or path
		/// characters, does not end in a dot, and matches no folder beside Root ignoring case.
		/// UpdateName calls this only for a changed name, since the current name always matches its
		/// own folder.
		/// </summary>
		private bool IsValidName(string N)
		{
			if (N.Length == 0)
				return false;
			if (N.Length == 0 || N.Length > 250)
				return false;
			if (N.IndexOfAny(Path.GetInvalidFileNameChars()) != -1)
				return false;
			if (N.IndexOfAny(Path.GetInvalidPathChars()) != -1)
				return false;
			if (N.EndsWith("."))
				return false;
			// With Root at ...\PCU, the name "pcu2" is refused if a sibling folder PCU2 already
			// exists.
			string p = Path.GetDirectoryName(Root);
			string [] Dirs = Directory.GetDirectories(p);
			for (int i = 0; i < Dirs.Length; i++)
			{
				string D = Dirs[i];
				string s = Path.GetFileName(D).ToUpper();
				if(s == N.ToUpper())
				    return false;
			}
			return true;
		}

		/// <summary>
		/// Commits the name editor. The visible-label test makes it run once even though Enter,
		/// Leave and LostFocus can all call it. An invalid name keeps the editor open with focus.
		/// </summary>
		void UpdateName(object sender)
		{
			if (tsslName.Visible)
			    return;
			errorProvider1.Clear();
			string t = ((ToolStripTextBox)sender).Text;
			if (tsslName.Text != t && !IsValidName(t))
			{
				errorProvider1.SetError(((ToolStripTextBox)sender).Control, "Name Not Valid");
				((ToolStripTextBox)sender).Focus();
			}
			else
			{
				if (tsslName.Text != t)
				{
					// The folder is moved first, and Root, Identity and setup.xml change only
					// after the move succeeds.
					string newroot = Path.GetDirectoryName(Root) + Path.DirectorySeparatorChar + t;
					try
					{
						Directory.Move(Root, newroot);
					}
					catch(Exception e)
					{
						errorProvider1.SetError(((ToolStripTextBox)sender).Control, e.Message);
						return;
					}
					Root = newroot;
					Identity = t;
					SaveConfiguration(Root);
				}
				tsslName.Visible = true;
				ssStatus.Items.Remove(((ToolStripTextBox)sender));
				// Disposed as well, so its hosted text box gets no paint once it is out of the strip.
				((ToolStripTextBox)sender).Dispose();
			}
		}

        private void tstName_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
                UpdateName(sender);
        }
		
		private void tstName_Leave(object sender, EventArgs e)
		{
            UpdateName(sender);
		}
		
		/// <summary>
		/// Swaps the name label for a text box at the same position in the strip; Leave and
		/// LostFocus both commit the edit.
		/// </summary>
		private void tsslName_DoubleClick(object sender, EventArgs e)
		{
			ToolStripTextBox t = new ToolStripTextBox();
			t.Text = tsslName.Text;
			t.Leave += new EventHandler(tstName_Leave);
			t.KeyDown += new KeyEventHandler(tstName_KeyDown);
            t.LostFocus += new EventHandler(tstName_Leave);
			t.Width = tsslName.Width;
			t.TextBoxTextAlign = HorizontalAlignment.Center;
			tsslName.Visible = false;
			ssStatus.Items.Insert(1, t);
			t.Focus();
		}

		/// <summary>
		/// Runs UISetup again because the constructors change ReadPressure and Process after the
		/// call made in Init.
		/// </summary>
		void ProcessControlUnit_Load(object sender, EventArgs e)
		{
			UISetup();
		}
		private System.Windows.Forms.StatusStrip ssStatus;
		private System.Windows.Forms.ToolStrip tsToolbar;
		private System.Windows.Forms.ToolStripStatusLabel tsslStatus;
		private System.Windows.Forms.ToolStripStatusLabel tsslName;
		private System.Windows.Forms.ToolStripStatusLabel tsslLastReceived;
		private System.Windows.Forms.ToolStripButton tsbStart;
		private System.Windows.Forms.ToolStripButton tsbStop;
		private System.Windows.Forms.ToolStripButton tsbData;
		private System.Windows.Forms.ToolStripButton tsbSetup;
		private System.Windows.Forms.ToolStripButton tsbArchive;
		private System.Windows.Forms.Label lProcessTitle;
		private System.Windows.Forms.Label lMessage;
		/// <summary>
		/// Temperature panel with the last value and the run's max and min; Add(rb) sets its
		/// colour.
		/// </summary>
		private System.Windows.Forms.Panel pC;
		private System.Windows.Forms.Label lCVMax;
		private System.Windows.Forms.Label lCValue;
		private System.Windows.Forms.Label lCVMin;
		/// <summary>
		/// Pressure panel, shown only when ReadPressure is set and the mode is not LITE.
		/// </summary>
		private System.Windows.Forms.Panel pP;
		private System.Windows.Forms.Label lPVMin;
		private System.Windows.Forms.Label lPVMax;
		private System.Windows.Forms.Label lPValue;
		/// <summary>
		/// F0 panel whose status colour UpdateF0 and the double-click handler keep in step with the
		/// receiver LED.
		/// </summary>
		private System.Windows.Forms.Panel pF;
		private System.Windows.Forms.Panel pFStatus;
		private System.Windows.Forms.Label lFValue;
		/// <summary>
		/// 500 ms timer that drives receiving, pressure polling, the run message, auto-stop and
		/// backups.
		/// </summary>
		private System.Windows.Forms.Timer tTimer;
		private System.Windows.Forms.ErrorProvider errorProvider1;
		private System.Windows.Forms.Label lF0Unit;
		private System.Windows.Forms.ToolTip tTip;
        private ImageList ilMessage;
    }
}
