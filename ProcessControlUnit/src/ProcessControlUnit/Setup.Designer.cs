using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace ProcessControlUnit
{
    partial class Setup
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region INITIALIZATION
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Setup));
            this.bCancel = new System.Windows.Forms.Button();
            this.bSave = new System.Windows.Forms.Button();
            this.gbRadioReceiver = new System.Windows.Forms.GroupBox();
            this.rbPairingModeList = new System.Windows.Forms.RadioButton();
            this.rbPairingModeStart = new System.Windows.Forms.RadioButton();
            this.bPairing = new System.Windows.Forms.Button();
            this.bRefresh = new System.Windows.Forms.Button();
            this.cbRadioReceiver = new System.Windows.Forms.ComboBox();
            this.gbPressure = new System.Windows.Forms.GroupBox();
            this.nudPressureRate = new System.Windows.Forms.NumericUpDown();
            this.lPressureRate = new System.Windows.Forms.Label();
            this.nudPressureChannel = new System.Windows.Forms.NumericUpDown();
            this.lPressureChannel = new System.Windows.Forms.Label();
            this.cReadPressure = new System.Windows.Forms.CheckBox();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.gbDevices = new System.Windows.Forms.GroupBox();
            this.cbDownloadRecordedData = new System.Windows.Forms.CheckBox();
            this.cbRecordData = new System.Windows.Forms.CheckBox();
            this.cbStopDevices = new System.Windows.Forms.CheckBox();
            this.cbStartDevices = new System.Windows.Forms.CheckBox();
            this.gbReport = new System.Windows.Forms.GroupBox();
            this.cPrintReportAfterStop = new System.Windows.Forms.CheckBox();
            this.gbRadioReceiver.SuspendLayout();
            this.gbPressure.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudPressureRate)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudPressureChannel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.gbDevices.SuspendLayout();
            this.gbReport.SuspendLayout();
            this.SuspendLayout();
            // 
            // bCancel
            // 
            this.bCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bCancel.Location = new System.Drawing.Point(12, 272);
            this.bCancel.Name = "bCancel";
            this.bCancel.Size = new System.Drawing.Size(75, 23);
            this.bCancel.TabIndex = 0;
            this.bCancel.Text = "Cancel";
            this.bCancel.UseVisualStyleBackColor = true;
            // 
            // bSave
            // 
            this.bSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.bSave.Location = new System.Drawing.Point(276, 272);
            this.bSave.Name = "bSave";
            this.bSave.Size = new System.Drawing.Size(75, 23);
            this.bSave.TabIndex = 1;
            this.bSave.Text = "Save";
            this.bSave.UseVisualStyleBackColor = true;
            this.bSave.Click += new System.EventHandler(this.bSave_Click);
            // 
            // gbRadioReceiver
            // 
            this.gbRadioReceiver.Controls.Add(this.rbPairingModeList);
            this.gbRadioReceiver.Controls.Add(this.rbPairingModeStart);
            this.gbRadioReceiver.Controls.Add(this.bPairing);
            this.gbRadioReceiver.Controls.Add(this.bRefresh);
            this.gbRadioReceiver.Controls.Add(this.cbRadioReceiver);
            this.gbRadioReceiver.Dock = System.Windows.Forms.DockStyle.Top;
            this.gbRadioReceiver.Location = new System.Drawing.Point(0, 0);
            this.gbRadioReceiver.Name = "gbRadioReceiver";
            this.gbRadioReceiver.Size = new System.Drawing.Size(363, 75);
            this.gbRadioReceiver.TabIndex = 2;
            this.gbRadioReceiver.TabStop = false;
            this.gbRadioReceiver.Text = "Radio Receiver";
            // 
            // rbPairingModeList
            // 
            this.rbPairingModeList.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.rbPairingModeList.AutoSize = true;
            this.rbPairingModeList.Location = new System.Drawing.Point(209, 49);
            this.rbPairingModeList.Name = "rbPairingModeList";
            this.rbPairingModeList.Size = new System.Drawing.Size(106, 17);
            this.rbPairingModeList.TabIndex = 6;
            this.rbPairingModeList.TabStop = true;
            this.rbPairingModeList.Text = "List Pairing Mode";
            this.rbPairingModeList.UseVisualStyleBackColor = true;
            // 
            // rbPairingModeStart
            // 
            this.rbPairingModeStart.AutoSize = true;
            this.rbPairingModeStart.Location = new System.Drawing.Point(6, 49);
            this.rbPairingModeStart.Name = "rbPairingModeStart";
            this.rbPairingModeStart.Size = new System.Drawing.Size(112, 17);
            this.rbPairingModeStart.TabIndex = 5;
            this.rbPairingModeStart.TabStop = true;
            this.rbPairingModeStart.Text = "Start Pairing Mode";
            this.rbPairingModeStart.UseVisualStyleBackColor = true;
            // 
            // bPairing
            // 
            this.bPairing.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bPairing.Location = new System.Drawing.Point(321, 46);
            this.bPairing.Name = "bPairing";
            this.bPairing.Size = new System.Drawing.Size(36, 23);
            this.bPairing.TabIndex = 4;
            this.bPairing.Text = "#";
            this.bPairing.UseVisualStyleBackColor = true;
            this.bPairing.Click += new System.EventHandler(this.bPairing_Click);
            // 
            // bRefresh
            // 
            this.bRefresh.Image = ((System.Drawing.Image)(resources.GetObject("bRefresh.Image")));
            this.bRefresh.Location = new System.Drawing.Point(6, 19);
            this.bRefresh.Name = "bRefresh";
            this.bRefresh.Size = new System.Drawing.Size(36, 23);
            this.bRefresh.TabIndex = 3;
            this.bRefresh.UseVisualStyleBackColor = true;
            this.bRefresh.Click += new System.EventHandler(this.bRefresh_Click);
            // 
            // cbRadioReceiver
            // 
            this.cbRadioReceiver.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.cbRadioReceiver.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbRadioReceiver.FormattingEnabled = true;
            this.cbRadioReceiver.Location = new System.Drawing.Point(48, 19);
            this.cbRadioReceiver.Name = "cbRadioReceiver";
            this.cbRadioReceiver.Size = new System.Drawing.Size(267, 21);
            this.cbRadioReceiver.TabIndex = 0;
            // 
            // gbPressure
            // 
            this.gbPressure.Controls.Add(this.nudPressureRate);
            this.gbPressure.Controls.Add(this.lPressureRate);
            this.gbPressure.Controls.Add(this.nudPressureChannel);
            this.gbPressure.Controls.Add(this.lPressureChannel);
            this.gbPressure.Controls.Add(this.cReadPressure);
            this.gbPressure.Dock = System.Windows.Forms.DockStyle.Top;
            this.gbPressure.Location = new System.Drawing.Point(0, 75);
            this.gbPressure.Name = "gbPressure";
            this.gbPressure.Size = new System.Drawing.Size(363, 77);
            this.gbPressure.TabIndex = 3;
            this.gbPressure.TabStop = false;
            // 
            // nudPressureRate
            // 
            this.nudPressureRate.Location = new System.Drawing.Point(264, 45);
            this.nudPressureRate.Maximum = new decimal(new int[] {
            86400,
            0,
            0,
            0});
            this.nudPressureRate.Name = "nudPressureRate";
            this.nudPressureRate.Size = new System.Drawing.Size(64, 20);
            this.nudPressureRate.TabIndex = 4;
            // 
            // lPressureRate
            // 
            this.lPressureRate.AutoSize = true;
            this.lPressureRate.Location = new System.Drawing.Point(74, 47);
            this.lPressureRate.Name = "lPressureRate";
            this.lPressureRate.Size = new System.Drawing.Size(179, 13);
            this.lPressureRate.TabIndex = 3;
            this.lPressureRate.Text = "Pressure Acquisition Rate (Seconds)";
            // 
            // nudPressureChannel
            // 
            this.nudPressureChannel.Location = new System.Drawing.Point(264, 19);
            this.nudPressureChannel.Maximum = new decimal(new int[] {
            16,
            0,
            0,
            0});
            this.nudPressureChannel.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudPressureChannel.Name = "nudPressureChannel";
            this.nudPressureChannel.Size = new System.Drawing.Size(64, 20);
            this.nudPressureChannel.TabIndex = 2;
            this.nudPressureChannel.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // lPressureChannel
            // 
            this.lPressureChannel.AutoSize = true;
            this.lPressureChannel.Location = new System.Drawing.Point(163, 21);
            this.lPressureChannel.Name = "lPressureChannel";
            this.lPressureChannel.Size = new System.Drawing.Size(90, 13);
            this.lPressureChannel.TabIndex = 1;
            this.lPressureChannel.Text = "Pressure Channel";
            // 
            // cReadPressure
            // 
            this.cReadPressure.AutoSize = true;
            this.cReadPressure.Location = new System.Drawing.Point(6, 0);
            this.cReadPressure.Name = "cReadPressure";
            this.cReadPressure.Size = new System.Drawing.Size(146, 17);
            this.cReadPressure.TabIndex = 0;
            this.cReadPressure.Text = "Enable Pressure Reading";
            this.cReadPressure.UseVisualStyleBackColor = true;
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // gbDevices
            // 
            this.gbDevices.Controls.Add(this.cbDownloadRecordedData);
            this.gbDevices.Controls.Add(this.cbRecordData);
            this.gbDevices.Controls.Add(this.cbStopDevices);
            this.gbDevices.Controls.Add(this.cbStartDevices);
            this.gbDevices.Dock = System.Windows.Forms.DockStyle.Top;
            this.gbDevices.Location = new System.Drawing.Point(0, 152);
            this.gbDevices.Name = "gbDevices";
            this.gbDevices.Size = new System.Drawing.Size(363, 70);
            this.gbDevices.TabIndex = 4;
            this.gbDevices.TabStop = false;
            this.gbDevices.Text = "Device";
            // 
            // cbDownloadRecordedData
            // 
            this.cbDownloadRecordedData.AutoSize = true;
            this.cbDownloadRecordedData.Location = new System.Drawing.Point(209, 42);
            this.cbDownloadRecordedData.Name = "cbDownloadRecordedData";
            this.cbDownloadRecordedData.Size = new System.Drawing.Size(150, 17);
            this.cbDownloadRecordedData.TabIndex = 3;
            this.cbDownloadRecordedData.Text = "Download Recorded Data";
            this.cbDownloadRecordedData.UseVisualStyleBackColor = true;
            // 
            // cbRecordData
            // 
            this.cbRecordData.AutoSize = true;
            this.cbRecordData.Location = new System.Drawing.Point(6, 42);
            this.cbRecordData.Name = "cbRecordData";
            this.cbRecordData.Size = new System.Drawing.Size(87, 17);
            this.cbRecordData.TabIndex = 2;
            this.cbRecordData.Text = "Record Data";
            this.cbRecordData.UseVisualStyleBackColor = true;
            this.cbRecordData.CheckedChanged += new System.EventHandler(this.cbRecordData_CheckedChanged);
            // 
            // cbStopDevices
            // 
            this.cbStopDevices.AutoSize = true;
            this.cbStopDevices.Checked = true;
            this.cbStopDevices.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbStopDevices.Location = new System.Drawing.Point(209, 19);
            this.cbStopDevices.Name = "cbStopDevices";
            this.cbStopDevices.Size = new System.Drawing.Size(85, 17);
            this.cbStopDevices.TabIndex = 1;
            this.cbStopDevices.Text = "Stop Device";
            this.cbStopDevices.UseVisualStyleBackColor = true;
            this.cbStopDevices.CheckedChanged += new System.EventHandler(this.cbStopDevices_CheckedChanged);
            // 
            // cbStartDevices
            // 
            this.cbStartDevices.AutoSize = true;
            this.cbStartDevices.Checked = true;
            this.cbStartDevices.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbStartDevices.Location = new System.Drawing.Point(6, 19);
            this.cbStartDevices.Name = "cbStartDevices";
            this.cbStartDevices.Size = new System.Drawing.Size(85, 17);
            this.cbStartDevices.TabIndex = 0;
            this.cbStartDevices.Text = "Start Device";
            this.cbStartDevices.UseVisualStyleBackColor = true;
            this.cbStartDevices.CheckedChanged += new System.EventHandler(this.cbStartDevices_CheckedChanged);
            // 
            // gbReport
            // 
            this.gbReport.Controls.Add(this.cPrintReportAfterStop);
            this.gbReport.Dock = System.Windows.Forms.DockStyle.Top;
            this.gbReport.Location = new System.Drawing.Point(0, 222);
            this.gbReport.Name = "gbReport";
            this.gbReport.Size = new System.Drawing.Size(363, 44);
            this.gbReport.TabIndex = 5;
            this.gbReport.TabStop = false;
            this.gbReport.Text = "Report";
            // 
            // cPrintReportAfterStop
            // 
            this.cPrintReportAfterStop.AutoSize = true;
            this.cPrintReportAfterStop.Location = new System.Drawing.Point(6, 19);
            this.cPrintReportAfterStop.Name = "cPrintReportAfterStop";
            this.cPrintReportAfterStop.Size = new System.Drawing.Size(132, 17);
            this.cPrintReportAfterStop.TabIndex = 0;
            this.cPrintReportAfterStop.Text = "Print Report After Stop";
            this.cPrintReportAfterStop.UseVisualStyleBackColor = true;
            // 
            // Setup
            // 
            this.AcceptButton = this.bSave;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.bCancel;
            this.ClientSize = new System.Drawing.Size(363, 297);
            this.ControlBox = false;
            this.Controls.Add(this.gbReport);
            this.Controls.Add(this.gbDevices);
            this.Controls.Add(this.gbPressure);
            this.Controls.Add(this.gbRadioReceiver);
            this.Controls.Add(this.bSave);
            this.Controls.Add(this.bCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(369, 241);
            this.Name = "Setup";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Setup";
            this.Load += new System.EventHandler(this.Setup_Load);
            this.gbRadioReceiver.ResumeLayout(false);
            this.gbRadioReceiver.PerformLayout();
            this.gbPressure.ResumeLayout(false);
            this.gbPressure.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudPressureRate)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudPressureChannel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.gbDevices.ResumeLayout(false);
            this.gbDevices.PerformLayout();
            this.gbReport.ResumeLayout(false);
            this.gbReport.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        #region INTERFACE ELEMENTS
        private Button bCancel;
        private Button bSave;
        private GroupBox gbRadioReceiver;
        private Button bRefresh;
        private GroupBox gbPressure;
        private ComboBox cbRadioReceiver;
        private Button bPairing;
        private ErrorProvider errorProvider1;
        private RadioButton rbPairingModeList;
        private RadioButton rbPairingModeStart;
        private GroupBox gbDevices;
        public CheckBox cbStopDevices;
        public CheckBox cbStartDevices;
        private Label lPressureChannel;
        public  CheckBox cReadPressure;
        public NumericUpDown nudPressureChannel;
        private Label lPressureRate;
        public NumericUpDown nudPressureRate;
        private GroupBox gbReport;
        public CheckBox cPrintReportAfterStop;
        public CheckBox cbRecordData;
        public CheckBox cbDownloadRecordedData;        
        #endregion
    }
}
