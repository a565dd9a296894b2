namespace ProcessControlUnit
{
	partial class Start
	{
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Button bCancel;
		private System.Windows.Forms.Button bStart;
		private System.Windows.Forms.Panel pInterface;
		private System.Windows.Forms.GroupBox gbProcessInfo;
		private System.Windows.Forms.TextBox tbNote;
		private System.Windows.Forms.Label lNote;
		private System.Windows.Forms.TextBox tbTitle;
		private System.Windows.Forms.Label lTitle;
		private System.Windows.Forms.Label lWait;
		private System.Windows.Forms.GroupBox gbMission;
		private System.Windows.Forms.NumericUpDown nudSS;
		private System.Windows.Forms.Label lMM;
		private System.Windows.Forms.NumericUpDown nudMM;
		private System.Windows.Forms.NumericUpDown nudHH;
		private System.Windows.Forms.Label lHH;
		private System.Windows.Forms.ErrorProvider epError;
		private System.Windows.Forms.Timer tTimer;
		private System.Windows.Forms.GroupBox gbF0PU;
		private System.Windows.Forms.TextBox tbZ;
		private System.Windows.Forms.Label lZ;
		private System.Windows.Forms.Button bF0;
		private System.Windows.Forms.TextBox tbN;
		private System.Windows.Forms.Label lN;
		private System.Windows.Forms.Button bPU;
		private System.Windows.Forms.TextBox tbCutoff;
		private System.Windows.Forms.Label lCutoff;
		private System.Windows.Forms.Label lPreTarget;
		private System.Windows.Forms.Label lTarget;
		private System.Windows.Forms.NumericUpDown nudTargetSS;
		private System.Windows.Forms.Label lTargetMM;
		private System.Windows.Forms.NumericUpDown nudTargetMM;
		private System.Windows.Forms.NumericUpDown nudPreTargetSS;
		private System.Windows.Forms.Label lPreTargetMM;
		private System.Windows.Forms.NumericUpDown nudPreTargetMM;
		private System.Windows.Forms.TextBox tbTMin;
		private System.Windows.Forms.Label lTMin;
		private System.Windows.Forms.NumericUpDown nud2MM;
		private System.Windows.Forms.NumericUpDown nud2HH;
		private System.Windows.Forms.Label l2HH;
		private System.Windows.Forms.TextBox tbBatchNumber;
		private System.Windows.Forms.Label lBatchNumber;
		private System.Windows.Forms.TextBox tbOperator;
		private System.Windows.Forms.Label lOperator;
		private System.Windows.Forms.TextBox tbNominalTemperature;
		private System.Windows.Forms.Label lNominalTemperature;
		private System.Windows.Forms.TextBox tbValidationProgram;
		private System.Windows.Forms.Label lValidationProgram;
		private System.Windows.Forms.TextBox tbReportNumber;
		private System.Windows.Forms.Label lReportNumber;
		private System.Windows.Forms.TextBox tbProductCode;
		private System.Windows.Forms.Label lProductCode;
		private System.Windows.Forms.GroupBox gbLength;
		private System.Windows.Forms.GroupBox gbTarget;

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Start));
			this.bCancel = new System.Windows.Forms.Button();
			this.bStart = new System.Windows.Forms.Button();
			this.pInterface = new System.Windows.Forms.Panel();
			this.lWait = new System.Windows.Forms.Label();
			this.gbProcessInfo = new System.Windows.Forms.GroupBox();
			this.tbProductCode = new System.Windows.Forms.TextBox();
			this.lProductCode = new System.Windows.Forms.Label();
			this.tbReportNumber = new System.Windows.Forms.TextBox();
			this.lReportNumber = new System.Windows.Forms.Label();
			this.tbValidationProgram = new System.Windows.Forms.TextBox();
			this.lValidationProgram = new System.Windows.Forms.Label();
			this.tbNominalTemperature = new System.Windows.Forms.TextBox();
			this.lNominalTemperature = new System.Windows.Forms.Label();
			this.tbBatchNumber = new System.Windows.Forms.TextBox();
			this.lBatchNumber = new System.Windows.Forms.Label();
			this.tbOperator = new System.Windows.Forms.TextBox();
			this.lOperator = new System.Windows.Forms.Label();
			this.tbNote = new System.Windows.Forms.TextBox();
			this.lNote = new System.Windows.Forms.Label();
			this.tbTitle = new System.Windows.Forms.TextBox();
			this.lTitle = new System.Windows.Forms.Label();
			this.gbMission = new System.Windows.Forms.GroupBox();
			this.nudSS = new System.Windows.Forms.NumericUpDown();
			this.lMM = new System.Windows.Forms.Label();
			this.nudMM = new System.Windows.Forms.NumericUpDown();
			this.nudHH = new System.Windows.Forms.NumericUpDown();
			this.lHH = new System.Windows.Forms.Label();
			this.nud2MM = new System.Windows.Forms.NumericUpDown();
			this.nud2HH = new System.Windows.Forms.NumericUpDown();
			this.l2HH = new System.Windows.Forms.Label();
			this.epError = new System.Windows.Forms.ErrorProvider(this.components);
			this.tTimer = new System.Windows.Forms.Timer(this.components);
			this.gbF0PU = new System.Windows.Forms.GroupBox();
			this.tbTMin = new System.Windows.Forms.TextBox();
			this.lTMin = new System.Windows.Forms.Label();
			this.nudPreTargetSS = new System.Windows.Forms.NumericUpDown();
			this.lPreTargetMM = new System.Windows.Forms.Label();
			this.nudPreTargetMM = new System.Windows.Forms.NumericUpDown();
			this.nudTargetSS = new System.Windows.Forms.NumericUpDown();
			this.lTargetMM = new System.Windows.Forms.Label();
			this.nudTargetMM = new System.Windows.Forms.NumericUpDown();
			this.lPreTarget = new System.Windows.Forms.Label();
			this.lTarget = new System.Windows.Forms.Label();
			this.tbCutoff = new System.Windows.Forms.TextBox();
			this.lCutoff = new System.Windows.Forms.Label();
			this.bPU = new System.Windows.Forms.Button();
			this.bF0 = new System.Windows.Forms.Button();
			this.tbN = new System.Windows.Forms.TextBox();
			this.lN = new System.Windows.Forms.Label();
			this.tbZ = new System.Windows.Forms.TextBox();
			this.lZ = new System.Windows.Forms.Label();
			this.gbTarget = new System.Windows.Forms.GroupBox();
			this.gbLength = new System.Windows.Forms.GroupBox();
			this.pInterface.SuspendLayout();
			this.gbProcessInfo.SuspendLayout();
			this.gbMission.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudSS)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nudMM)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nudHH)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nud2MM)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nud2HH)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.epError)).BeginInit();
			this.gbF0PU.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudPreTargetSS)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nudPreTargetMM)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nudTargetSS)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nudTargetMM)).BeginInit();
			this.gbTarget.SuspendLayout();
			this.gbLength.SuspendLayout();
			this.SuspendLayout();
			// 
			// bCancel
			// 
			this.bCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.bCancel.Location = new System.Drawing.Point(12, 524);
			this.bCancel.Name = "bCancel";
			this.bCancel.Size = new System.Drawing.Size(75, 23);
			this.bCancel.TabIndex = 0;
			this.bCancel.Text = "Cancel";
			this.bCancel.UseVisualStyleBackColor = true;
			// 
			// bStart
			// 
			this.bStart.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.bStart.Location = new System.Drawing.Point(591, 524);
			this.bStart.Name = "bStart";
			this.bStart.Size = new System.Drawing.Size(75, 23);
			this.bStart.TabIndex = 0;
			this.bStart.Text = "Start";
			this.bStart.UseVisualStyleBackColor = true;
			this.bStart.Click += new System.EventHandler(this.bStart_Click);
			// 
			// pInterface
			// 
			this.pInterface.Controls.Add(this.lWait);
			this.pInterface.Location = new System.Drawing.Point(45, 12);
			this.pInterface.Name = "pInterface";
			this.pInterface.Size = new System.Drawing.Size(130, 353);
			this.pInterface.TabIndex = 2;
			// 
			// lWait
			// 
			this.lWait.AutoSize = true;
			this.lWait.Location = new System.Drawing.Point(14, 26);
			this.lWait.Name = "lWait";
			this.lWait.Size = new System.Drawing.Size(87, 13);
			this.lWait.TabIndex = 4;
			this.lWait.Text = "Waiting interface";
			// 
			// gbProcessInfo
			// 
			this.gbProcessInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.gbProcessInfo.Controls.Add(this.tbProductCode);
			this.gbProcessInfo.Controls.Add(this.lProductCode);
			this.gbProcessInfo.Controls.Add(this.tbReportNumber);
			this.gbProcessInfo.Controls.Add(this.lReportNumber);
			this.gbProcessInfo.Controls.Add(this.tbValidationProgram);
			this.gbProcessInfo.Controls.Add(this.lValidationProgram);
			this.gbProcessInfo.Controls.Add(this.tbNominalTemperature);
			this.gbProcessInfo.Controls.Add(this.lNominalTemperature);
			this.gbProcessInfo.Controls.Add(this.tbBatchNumber);
			this.gbProcessInfo.Controls.Add(this.lBatchNumber);
			this.gbProcessInfo.Controls.Add(this.tbOperator);
			this.gbProcessInfo.Controls.Add(this.lOperator);
			this.gbProcessInfo.Controls.Add(this.tbNote);
			this.gbProcessInfo.Controls.Add(this.lNote);
			this.gbProcessInfo.Location = new System.Drawing.Point(218, 38);
			this.gbProcessInfo.Name = "gbProcessInfo";
			this.gbProcessInfo.Size = new System.Drawing.Size(448, 344);
			this.gbProcessInfo.TabIndex = 3;
			this.gbProcessInfo.TabStop = false;
			this.gbProcessInfo.Text = "Process Info";
			// 
			// tbProductCode
			// 
			this.tbProductCode.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.tbProductCode.Location = new System.Drawing.Point(140, 145);
			this.tbProductCode.Name = "tbProductCode";
			this.tbProductCode.Size = new System.Drawing.Size(275, 20);
			this.tbProductCode.TabIndex = 13;
			// 
			// lProductCode
			// 
			this.lProductCode.AutoSize = true;
			this.lProductCode.Location = new System.Drawing.Point(6, 148);
			this.lProductCode.Name = "lProductCode";
			this.lProductCode.Size = new System.Drawing.Size(72, 13);
			this.lProductCode.TabIndex = 12;
			this.lProductCode.Text = "Product Code";
			// 
			// tbReportNumber
			// 
			this.tbReportNumber.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.tbReportNumber.Location = new System.Drawing.Point(140, 118);
			this.tbReportNumber.Name = "tbReportNumber";
			this.tbReportNumber.Size = new System.Drawing.Size(275, 20);
			this.tbReportNumber.TabIndex = 11;
			// 
			// lReportNumber
			// 
			this.lReportNumber.AutoSize = true;
			this.lReportNumber.Location = new System.Drawing.Point(6, 121);
			this.lReportNumber.Name = "lReportNumber";
			this.lReportNumber.Size = new System.Drawing.Size(79, 13);
			this.lReportNumber.TabIndex = 10;
			this.lReportNumber.Text = "Report Number";
			// 
			// tbValidationProgram
			// 
			this.tbValidationProgram.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.tbValidationProgram.Location = new System.Drawing.Point(140, 92);
			this.tbValidationProgram.Name = "tbValidationProgram";
			this.tbValidationProgram.Size = new System.Drawing.Size(275, 20);
			this.tbValidationProgram.TabIndex = 9;
			// 
			// lValidationProgram
			// 
			this.lValidationProgram.AutoSize = true;
			this.lValidationProgram.Location = new System.Drawing.Point(6, 95);
			this.lValidationProgram.Name = "lValidationProgram";
			this.lValidationProgram.Size = new System.Drawing.Size(95, 13);
			this.lValidationProgram.TabIndex = 8;
			this.lValidationProgram.Text = "Validation Program";
			// 
			// tbNominalTemperature
			// 
			this.tbNominalTemperature.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.tbNominalTemperature.Location = new System.Drawing.Point(140, 66);
			this.tbNominalTemperature.Name = "tbNominalTemperature";
			this.tbNominalTemperature.Size = new System.Drawing.Size(74, 20);
			this.tbNominalTemperature.TabIndex = 7;
			// 
			// lNominalTemperature
			// 
			this.lNominalTemperature.AutoSize = true;
			this.lNominalTemperature.Location = new System.Drawing.Point(6, 69);
			this.lNominalTemperature.Name = "lNominalTemperature";
			this.lNominalTemperature.Size = new System.Drawing.Size(128, 13);
			this.lNominalTemperature.TabIndex = 6;
			this.lNominalTemperature.Text = "Nominal Temperature (°C)";
			// 
			// tbBatchNumber
			// 
			this.tbBatchNumber.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.tbBatchNumber.Location = new System.Drawing.Point(140, 40);
			this.tbBatchNumber.Name = "tbBatchNumber";
			this.tbBatchNumber.Size = new System.Drawing.Size(275, 20);
			this.tbBatchNumber.TabIndex = 5;
			// 
			// lBatchNumber
			// 
			this.lBatchNumber.AutoSize = true;
			this.lBatchNumber.Location = new System.Drawing.Point(6, 43);
			this.lBatchNumber.Name = "lBatchNumber";
			this.lBatchNumber.Size = new System.Drawing.Size(49, 13);
			this.lBatchNumber.TabIndex = 4;
			this.lBatchNumber.Text = "Batch N.";
			// 
			// tbOperator
			// 
			this.tbOperator.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.tbOperator.Location = new System.Drawing.Point(140, 14);
			this.tbOperator.Name = "tbOperator";
			this.tbOperator.Size = new System.Drawing.Size(275, 20);
			this.tbOperator.TabIndex = 3;
			// 
			// lOperator
			// 
			this.lOperator.AutoSize = true;
			this.lOperator.Location = new System.Drawing.Point(6, 17);
			this.lOperator.Name = "lOperator";
			this.lOperator.Size = new System.Drawing.Size(48, 13);
			this.lOperator.TabIndex = 2;
			this.lOperator.Text = "Operator";
			// 
			// tbNote
			// 
			this.tbNote.AcceptsReturn = true;
			this.tbNote.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.tbNote.Location = new System.Drawing.Point(140, 171);
			this.tbNote.Multiline = true;
			this.tbNote.Name = "tbNote";
			this.tbNote.Size = new System.Drawing.Size(275, 167);
			this.tbNote.TabIndex = 15;
			// 
			// lNote
			// 
			this.lNote.AutoSize = true;
			this.lNote.Location = new System.Drawing.Point(7, 174);
			this.lNote.Name = "lNote";
			this.lNote.Size = new System.Drawing.Size(30, 13);
			this.lNote.TabIndex = 14;
			this.lNote.Text = "Notes";
			// 
			// tbTitle
			// 
			this.tbTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.tbTitle.Location = new System.Drawing.Point(358, 12);
			this.tbTitle.Name = "tbTitle";
			this.tbTitle.Size = new System.Drawing.Size(275, 20);
			this.tbTitle.TabIndex = 1;
			// 
			// lTitle
			// 
			this.lTitle.AutoSize = true;
			this.lTitle.Location = new System.Drawing.Point(229, 15);
			this.lTitle.Name = "lTitle";
			this.lTitle.Size = new System.Drawing.Size(44, 13);
			this.lTitle.TabIndex = 0;
			this.lTitle.Text = "Product";
			// 
			// gbMission
			// 
			this.gbMission.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.gbMission.Controls.Add(this.nudSS);
			this.gbMission.Controls.Add(this.lMM);
			this.gbMission.Controls.Add(this.nudMM);
			this.gbMission.Controls.Add(this.nudHH);
			this.gbMission.Controls.Add(this.lHH);
			this.gbMission.Location = new System.Drawing.Point(13, 388);
			this.gbMission.Name = "gbMission";
			this.gbMission.Size = new System.Drawing.Size(200, 70);
			this.gbMission.TabIndex = 4;
			this.gbMission.TabStop = false;
			this.gbMission.Text = "Transmission Rate (HH:MM:SS)";
			// 
			// nudSS
			// 
			this.nudSS.Location = new System.Drawing.Point(141, 31);
			this.nudSS.Maximum = new decimal(new int[] {
			60,
			0,
			0,
			0});
			this.nudSS.Name = "nudSS";
			this.nudSS.Size = new System.Drawing.Size(40, 20);
			this.nudSS.TabIndex = 5;
			// 
			// lMM
			// 
			this.lMM.AutoSize = true;
			this.lMM.Location = new System.Drawing.Point(125, 33);
			this.lMM.Name = "lMM";
			this.lMM.Size = new System.Drawing.Size(10, 13);
			this.lMM.TabIndex = 4;
			this.lMM.Text = ":";
			// 
			// nudMM
			// 
			this.nudMM.Location = new System.Drawing.Point(79, 31);
			this.nudMM.Maximum = new decimal(new int[] {
			60,
			0,
			0,
			0});
			this.nudMM.Name = "nudMM";
			this.nudMM.Size = new System.Drawing.Size(40, 20);
			this.nudMM.TabIndex = 3;
			// 
			// nudHH
			// 
			this.nudHH.Location = new System.Drawing.Point(17, 31);
			this.nudHH.Maximum = new decimal(new int[] {
			24,
			0,
			0,
			0});
			this.nudHH.Name = "nudHH";
			this.nudHH.Size = new System.Drawing.Size(40, 20);
			this.nudHH.TabIndex = 1;
			// 
			// lHH
			// 
			this.lHH.AutoSize = true;
			this.lHH.Location = new System.Drawing.Point(63, 33);
			this.lHH.Name = "lHH";
			this.lHH.Size = new System.Drawing.Size(10, 13);
			this.lHH.TabIndex = 2;
			this.lHH.Text = ":";
			// 
			// nud2MM
			// 
			this.nud2MM.Location = new System.Drawing.Point(74, 19);
			this.nud2MM.Maximum = new decimal(new int[] {
			60,
			0,
			0,
			0});
			this.nud2MM.Name = "nud2MM";
			this.nud2MM.Size = new System.Drawing.Size(40, 20);
			this.nud2MM.TabIndex = 9;
			// 
			// nud2HH
			// 
			this.nud2HH.Location = new System.Drawing.Point(12, 19);
			this.nud2HH.Maximum = new decimal(new int[] {
			24,
			0,
			0,
			0});
			this.nud2HH.Name = "nud2HH";
			this.nud2HH.Size = new System.Drawing.Size(40, 20);
			this.nud2HH.TabIndex = 7;
			// 
			// l2HH
			// 
			this.l2HH.AutoSize = true;
			this.l2HH.Location = new System.Drawing.Point(58, 21);
			this.l2HH.Name = "l2HH";
			this.l2HH.Size = new System.Drawing.Size(10, 13);
			this.l2HH.TabIndex = 8;
			this.l2HH.Text = ":";
			// 
			// epError
			// 
			this.epError.ContainerControl = this;
			// 
			// tTimer
			// 
			this.tTimer.Enabled = true;
			this.tTimer.Interval = 1000;
			this.tTimer.Tick += new System.EventHandler(this.tTimer_Tick);
			// 
			// gbF0PU
			// 
			this.gbF0PU.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.gbF0PU.Controls.Add(this.tbTMin);
			this.gbF0PU.Controls.Add(this.lTMin);
			this.gbF0PU.Controls.Add(this.tbCutoff);
			this.gbF0PU.Controls.Add(this.lCutoff);
			this.gbF0PU.Controls.Add(this.bPU);
			this.gbF0PU.Controls.Add(this.bF0);
			this.gbF0PU.Controls.Add(this.tbN);
			this.gbF0PU.Controls.Add(this.lN);
			this.gbF0PU.Controls.Add(this.tbZ);
			this.gbF0PU.Controls.Add(this.lZ);
			this.gbF0PU.Location = new System.Drawing.Point(219, 388);
			this.gbF0PU.Name = "gbF0PU";
			this.gbF0PU.Size = new System.Drawing.Size(447, 70);
			this.gbF0PU.TabIndex = 5;
			this.gbF0PU.TabStop = false;
			this.gbF0PU.Text = "F0 / PU";
			// 
			// tbTMin
			// 
			this.tbTMin.Location = new System.Drawing.Point(276, 45);
			this.tbTMin.Name = "tbTMin";
			this.tbTMin.Size = new System.Drawing.Size(53, 20);
			this.tbTMin.TabIndex = 17;
			this.tbTMin.Text = "40";
			// 
			// lTMin
			// 
			this.lTMin.AutoSize = true;
			this.lTMin.Location = new System.Drawing.Point(139, 48);
			this.lTMin.Name = "lTMin";
			this.lTMin.Size = new System.Drawing.Size(131, 13);
			this.lTMin.TabIndex = 16;
			this.lTMin.Text = "Minimum Temperature (°C)";
			// 
			// nudPreTargetSS
			// 
			this.nudPreTargetSS.Location = new System.Drawing.Point(398, 19);
			this.nudPreTargetSS.Maximum = new decimal(new int[] {
			60,
			0,
			0,
			0});
			this.nudPreTargetSS.Name = "nudPreTargetSS";
			this.nudPreTargetSS.Size = new System.Drawing.Size(40, 20);
			this.nudPreTargetSS.TabIndex = 15;
			// 
			// lPreTargetMM
			// 
			this.lPreTargetMM.AutoSize = true;
			this.lPreTargetMM.Location = new System.Drawing.Point(382, 21);
			this.lPreTargetMM.Name = "lPreTargetMM";
			this.lPreTargetMM.Size = new System.Drawing.Size(10, 13);
			this.lPreTargetMM.TabIndex = 14;
			this.lPreTargetMM.Text = ":";
			// 
			// nudPreTargetMM
			// 
			this.nudPreTargetMM.Location = new System.Drawing.Point(336, 19);
			this.nudPreTargetMM.Maximum = new decimal(new int[] {
			1440,
			0,
			0,
			0});
			this.nudPreTargetMM.Name = "nudPreTargetMM";
			this.nudPreTargetMM.Size = new System.Drawing.Size(40, 20);
			this.nudPreTargetMM.TabIndex = 13;
			this.nudPreTargetMM.Value = new decimal(new int[] {
			10,
			0,
			0,
			0});
			// 
			// nudTargetSS
			// 
			this.nudTargetSS.Location = new System.Drawing.Point(170, 19);
			this.nudTargetSS.Maximum = new decimal(new int[] {
			60,
			0,
			0,
			0});
			this.nudTargetSS.Name = "nudTargetSS";
			this.nudTargetSS.Size = new System.Drawing.Size(40, 20);
			this.nudTargetSS.TabIndex = 11;
			// 
			// lTargetMM
			// 
			this.lTargetMM.AutoSize = true;
			this.lTargetMM.Location = new System.Drawing.Point(154, 21);
			this.lTargetMM.Name = "lTargetMM";
			this.lTargetMM.Size = new System.Drawing.Size(10, 13);
			this.lTargetMM.TabIndex = 10;
			this.lTargetMM.Text = ":";
			// 
			// nudTargetMM
			// 
			this.nudTargetMM.Location = new System.Drawing.Point(108, 19);
			this.nudTargetMM.Maximum = new decimal(new int[] {
			1440,
			0,
			0,
			0});
			this.nudTargetMM.Name = "nudTargetMM";
			this.nudTargetMM.Size = new System.Drawing.Size(40, 20);
			this.nudTargetMM.TabIndex = 9;
			this.nudTargetMM.Value = new decimal(new int[] {
			10,
			0,
			0,
			0});
			// 
			// lPreTarget
			// 
			this.lPreTarget.AutoSize = true;
			this.lPreTarget.Location = new System.Drawing.Point(261, 23);
			this.lPreTarget.Name = "lPreTarget";
			this.lPreTarget.Size = new System.Drawing.Size(69, 13);
			this.lPreTarget.TabIndex = 12;
			this.lPreTarget.Text = "PreTarget F0";
			// 
			// lTarget
			// 
			this.lTarget.AutoSize = true;
			this.lTarget.Location = new System.Drawing.Point(5, 23);
			this.lTarget.Name = "lTarget";
			this.lTarget.Size = new System.Drawing.Size(97, 13);
			this.lTarget.TabIndex = 8;
			this.lTarget.Text = "Target F0 (MM:SS)";
			// 
			// tbCutoff
			// 
			this.tbCutoff.Location = new System.Drawing.Point(80, 45);
			this.tbCutoff.Name = "tbCutoff";
			this.tbCutoff.Size = new System.Drawing.Size(53, 20);
			this.tbCutoff.TabIndex = 7;
			this.tbCutoff.Text = "110";
			// 
			// lCutoff
			// 
			this.lCutoff.AutoSize = true;
			this.lCutoff.Location = new System.Drawing.Point(5, 48);
			this.lCutoff.Name = "lCutoff";
			this.lCutoff.Size = new System.Drawing.Size(70, 13);
			this.lCutoff.TabIndex = 6;
			this.lCutoff.Text = "F0 Cutoff (°C)";
			// 
			// bPU
			// 
			this.bPU.Location = new System.Drawing.Point(383, 16);
			this.bPU.Name = "bPU";
			this.bPU.Size = new System.Drawing.Size(33, 23);
			this.bPU.TabIndex = 1;
			this.bPU.Text = "PU";
			this.bPU.UseVisualStyleBackColor = true;
			this.bPU.Click += new System.EventHandler(this.bPU_Click);
			// 
			// bF0
			// 
			this.bF0.Location = new System.Drawing.Point(344, 17);
			this.bF0.Name = "bF0";
			this.bF0.Size = new System.Drawing.Size(33, 23);
			this.bF0.TabIndex = 0;
			this.bF0.Text = "F0";
			this.bF0.UseVisualStyleBackColor = true;
			this.bF0.Click += new System.EventHandler(this.bF0_Click);
			// 
			// tbN
			// 
			this.tbN.Location = new System.Drawing.Point(276, 18);
			this.tbN.Name = "tbN";
			this.tbN.Size = new System.Drawing.Size(53, 20);
			this.tbN.TabIndex = 5;
			this.tbN.Text = "121.11";
			// 
			// lN
			// 
			this.lN.AutoSize = true;
			this.lN.Location = new System.Drawing.Point(215, 22);
			this.lN.Name = "lN";
			this.lN.Size = new System.Drawing.Size(35, 13);
			this.lN.TabIndex = 4;
			this.lN.Text = "N (°C)";
			// 
			// tbZ
			// 
			this.tbZ.Location = new System.Drawing.Point(80, 19);
			this.tbZ.Name = "tbZ";
			this.tbZ.Size = new System.Drawing.Size(53, 20);
			this.tbZ.TabIndex = 3;
			this.tbZ.Text = "10";
			// 
			// lZ
			// 
			this.lZ.AutoSize = true;
			this.lZ.Location = new System.Drawing.Point(6, 21);
			this.lZ.Name = "lZ";
			this.lZ.Size = new System.Drawing.Size(34, 13);
			this.lZ.TabIndex = 2;
			this.lZ.Text = "Z (°C)";
			// 
			// gbTarget
			// 
			this.gbTarget.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.gbTarget.Controls.Add(this.lTarget);
			this.gbTarget.Controls.Add(this.nudTargetMM);
			this.gbTarget.Controls.Add(this.nudPreTargetSS);
			this.gbTarget.Controls.Add(this.lPreTarget);
			this.gbTarget.Controls.Add(this.nudPreTargetMM);
			this.gbTarget.Controls.Add(this.lPreTargetMM);
			this.gbTarget.Controls.Add(this.nudTargetSS);
			this.gbTarget.Controls.Add(this.lTargetMM);
			this.gbTarget.Location = new System.Drawing.Point(219, 464);
			this.gbTarget.Name = "gbTarget";
			this.gbTarget.Size = new System.Drawing.Size(447, 54);
			this.gbTarget.TabIndex = 16;
			this.gbTarget.TabStop = false;
			this.gbTarget.Text = "Target";
			// 
			// gbLength
			// 
			this.gbLength.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.gbLength.Controls.Add(this.nud2HH);
			this.gbLength.Controls.Add(this.l2HH);
			this.gbLength.Controls.Add(this.nud2MM);
			this.gbLength.Location = new System.Drawing.Point(18, 464);
			this.gbLength.Name = "gbLength";
			this.gbLength.Size = new System.Drawing.Size(195, 54);
			this.gbLength.TabIndex = 17;
			this.gbLength.TabStop = false;
			this.gbLength.Text = "Max Process Length (HH:MM)";
			// 
			// Start
			// 
			this.AcceptButton = this.bStart;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.bCancel;
			this.ClientSize = new System.Drawing.Size(678, 559);
			this.ControlBox = false;
			this.Controls.Add(this.gbLength);
			this.Controls.Add(this.gbTarget);
			this.Controls.Add(this.gbF0PU);
			this.Controls.Add(this.gbMission);
			this.Controls.Add(this.gbProcessInfo);
			this.Controls.Add(this.pInterface);
			this.Controls.Add(this.bStart);
			this.Controls.Add(this.bCancel);
			this.Controls.Add(this.tbTitle);
			this.Controls.Add(this.lTitle);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Start";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Start";
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Start_FormClosed);
			this.Load += new System.EventHandler(this.Start_Load);
			this.pInterface.ResumeLayout(false);
			this.pInterface.PerformLayout();
			this.gbProcessInfo.ResumeLayout(false);
			this.gbProcessInfo.PerformLayout();
			this.gbMission.ResumeLayout(false);
			this.gbMission.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudSS)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nudMM)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nudHH)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nud2MM)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nud2HH)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.epError)).EndInit();
			this.gbF0PU.ResumeLayout(false);
			this.gbF0PU.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudPreTargetSS)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nudPreTargetMM)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nudTargetSS)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nudTargetMM)).EndInit();
			this.gbTarget.ResumeLayout(false);
			this.gbTarget.PerformLayout();
			this.gbLength.ResumeLayout(false);
			this.gbLength.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
