/*
 * Shows one recorded process run in four tabs. The Graph tab plots temperature and F0 over time
 * with reference lines. The Data tab has reading grids and statistics, the Analysis tab covers the
 * span above the cutoff, and the Info tab shows process and sensor details. Data_Load binds the
 * grids to the Process reading lists and sets up the chart; AddData2Graph can then be called again
 * and again to append only readings it has not yet plotted. InfoUpdate must run before
 * AnalysisUpdate, because the analysis copies the final F0 text that InfoUpdate writes. Export and
 * printing read back the text boxes and the Tag values that InfoUpdate fills, and closing the form
 * only hides it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Windows.Forms;
using FlexCel;
using FlexCel.Core;
using System.IO;
using System.Windows.Forms.DataVisualization.Charting;
using System.Globalization;

namespace ProcessControlUnit
{
    public class Data : Form
    {
        /// <summary>
        /// Designer container; Dispose releases it together with the form.
        /// </summary>
        private IContainer components = null;
        private TabControl tcMain;
        private TabPage tpGraph;
        private TabPage tpData;
        private Chart chart1;
        private DataGridView dgvDataTemperature;
        private GroupBox gbLegends;
        private Label lTarget;
        private Label lPreTarget;
        private Label lF0;
        private Label lCutoff;
        private Label lTemperature;
        private GroupBox gbTemperatureStatistics;
        private TextBox tbTMax;
        private Label lTMax;
        private TextBox tbLength;
        private Label lLength;
        private TextBox tbStop;
        private Label lStop;
        private TextBox tbStarted;
        private Label lStarted;
        private TextBox tbPMin;
        private Label lPMin;
        private TextBox tbPMax;
        private Label lPMax;
        private TextBox tbFinalF0;
        private Label lFinalF0;
        private TextBox tbTMin;
        private Label lTMin;
        private TextBox tbTCount;
        private Label lTCount;
        private TextBox tbRate;
        private Label lbRate;
        private Button bPrint;
        private Button bExport;
        private TextBox tbPCount;
        private Label lPCount;
        private TabPage tpAnalysis;
        private GroupBox gbSettings;
        private Label lTargetF0;
        private TextBox tbAnalysisNominalTemperature;
        private Label lAnalysisNominalTemperature;
        private TextBox tbCutoffF0;
        private Label lCutoffF0;
        private TextBox tbTargetF0MM;
        private GroupBox gbResults;
        private TextBox tbMaximumTemperature;
        private Label lMaxT;
        private TextBox tbFLSpan;
        private Label lIOSpan;
        private TextBox tbLIn;
        private Label lLIn;
        private TextBox tbFIn;
        private Label lFIn;
        private TextBox tbRF0MM;
        private Label lRF0;
        private TabPage tpInfo;
        private TextBox tbBatchNumber;
        private Label lBatchNumber;
        private TextBox tbOperator;
        private Label lOperator;
        private TextBox tbNote;
        private Label lNote;
        private TextBox tbDescription;
        private Label lName;
        private TextBox tbNominalTemperature;
        private Label lNominalTemperature;
        private TextBox tbValidationProgram;
        private Label lValidationProgram;
        private TextBox tbReportNumber;
        private Label lReportNumber;
        private TextBox tbProductCode;
        private Label lProductCode;
        private DataGridView dgvDataPressure;
        private GroupBox gbSender;
        private Button bCertificate;
        private TextBox tbDExpiry;
        private Label lDExpiry;
        private TextBox tbDSerialNumber;
        private Label lDSerialNumber;
        private TextBox tbDRadioNode;
        private Label lDRadioNode;
        private PrintDialog printDialog;
        private PrintPreviewDialog printPreviewDialog;

        /// <summary>
        /// Unit name shown in the window title, the export file name, the spreadsheet and the
        /// printout.
        /// </summary>
        private string Unit;
        /// <summary>
        /// The run whose reading lists, settings and metadata every method here reads; the form
        /// never replaces it after construction.
        /// </summary>
        private PROCESS Process;
        /// <summary>
        /// Number of temperature readings already plotted and pushed to the grid; AddData2Graph
        /// appends only readings from this index onward.
        /// </summary>
        private int LastDataTemperatureCount;
        /// <summary>
        /// Binding source between Process.Temperatures and the temperature grid; ResetBindings on
        /// it makes newly added readings show up as rows.
        /// </summary>
        private BindingSource TBS;
        /// <summary>
        /// Number of pressure readings the pressure grid was last refreshed for.
        /// </summary>
        private int LastDataPressureCount;
        private BindingSource PBS;
        /// <summary>
        /// Folder scanned by GetCertificates for calibration files matching the sensor serial.
        /// </summary>
        private string CertificateDirectory;
        private TextBox tbN;
        private Label lN;
        private TextBox tbZ;
        private Label lZ;
        private TextBox tbMinimumTemperature;
        private Label lMinimumTemperature;
        private GroupBox gbPressureStatistics;
        private GroupBox gbProcessInfo;
        private GroupBox gbInfo;
        /// <summary>
        /// Edition flag: LITE hides targets, pressure and analysis details, while PRO turns on F0
        /// cell colouring and the extra printed sections.
        /// </summary>
        private SECURITY.Security.PROGRAMMODE ProgramMode;

        /// <summary>
        /// Standard form disposal: releases designer components when called from Dispose(), then
        /// lets the base form release its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. Other methods rely on its ordering: ChartAreas[0] holds the
        /// "Temperatures" series (Series[0]) and ChartAreas[1] holds the "F0PU" series (Series[1]),
        /// and both are addressed by index. The grids get CellFormatting handlers, the buttons get
        /// click handlers, and the form gets Load and FormClosing handlers.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataVisualization.Charting.ChartArea chartArea1 = new System.Windows.Forms.DataVisualization.Charting.ChartArea();
            System.Windows.Forms.DataVisualization.Charting.ChartArea chartArea2 = new System.Windows.Forms.DataVisualization.Charting.ChartArea();
            System.Windows.Forms.DataVisualization.Charting.Series series1 = new System.Windows.Forms.DataVisualization.Charting.Series();
            System.Windows.Forms.DataVisualization.Charting.Series series2 = new System.Windows.Forms.DataVisualization.Charting.Series();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Data));
            this.tcMain = new System.Windows.Forms.TabControl();
            this.tpGraph = new System.Windows.Forms.TabPage();
            this.gbLegends = new System.Windows.Forms.GroupBox();
            this.lTarget = new System.Windows.Forms.Label();
            this.lPreTarget = new System.Windows.Forms.Label();
            this.lF0 = new System.Windows.Forms.Label();
            this.lCutoff = new System.Windows.Forms.Label();
            this.lTemperature = new System.Windows.Forms.Label();
            this.chart1 = new System.Windows.Forms.DataVisualization.Charting.Chart();
            this.tpData = new System.Windows.Forms.TabPage();
            this.gbPressureStatistics = new System.Windows.Forms.GroupBox();
            this.tbPCount = new System.Windows.Forms.TextBox();
            this.tbPMin = new System.Windows.Forms.TextBox();
            this.lPCount = new System.Windows.Forms.Label();
            this.lPMax = new System.Windows.Forms.Label();
            this.tbPMax = new System.Windows.Forms.TextBox();
            this.lPMin = new System.Windows.Forms.Label();
            this.dgvDataPressure = new System.Windows.Forms.DataGridView();
            this.bPrint = new System.Windows.Forms.Button();
            this.bExport = new System.Windows.Forms.Button();
            this.gbTemperatureStatistics = new System.Windows.Forms.GroupBox();
            this.tbTCount = new System.Windows.Forms.TextBox();
            this.lTCount = new System.Windows.Forms.Label();
            this.tbRate = new System.Windows.Forms.TextBox();
            this.lbRate = new System.Windows.Forms.Label();
            this.tbFinalF0 = new System.Windows.Forms.TextBox();
            this.lFinalF0 = new System.Windows.Forms.Label();
            this.tbTMin = new System.Windows.Forms.TextBox();
            this.lTMin = new System.Windows.Forms.Label();
            this.tbTMax = new System.Windows.Forms.TextBox();
            this.lTMax = new System.Windows.Forms.Label();
            this.tbLength = new System.Windows.Forms.TextBox();
            this.lLength = new System.Windows.Forms.Label();
            this.tbStop = new System.Windows.Forms.TextBox();
            this.lStop = new System.Windows.Forms.Label();
            this.tbStarted = new System.Windows.Forms.TextBox();
            this.lStarted = new System.Windows.Forms.Label();
            this.dgvDataTemperature = new System.Windows.Forms.DataGridView();
            this.tpAnalysis = new System.Windows.Forms.TabPage();
            this.gbProcessInfo = new System.Windows.Forms.GroupBox();
            this.lTargetF0 = new System.Windows.Forms.Label();
            this.lAnalysisNominalTemperature = new System.Windows.Forms.Label();
            this.tbAnalysisNominalTemperature = new System.Windows.Forms.TextBox();
            this.tbTargetF0MM = new System.Windows.Forms.TextBox();
            this.gbResults = new System.Windows.Forms.GroupBox();
            this.tbRF0MM = new System.Windows.Forms.TextBox();
            this.lRF0 = new System.Windows.Forms.Label();
            this.tbMaximumTemperature = new System.Windows.Forms.TextBox();
            this.lMaxT = new System.Windows.Forms.Label();
            this.tbFLSpan = new System.Windows.Forms.TextBox();
            this.lIOSpan = new System.Windows.Forms.Label();
            this.tbLIn = new System.Windows.Forms.TextBox();
            this.lLIn = new System.Windows.Forms.Label();
            this.tbFIn = new System.Windows.Forms.TextBox();
            this.lFIn = new System.Windows.Forms.Label();
            this.gbSettings = new System.Windows.Forms.GroupBox();
            this.tbCutoffF0 = new System.Windows.Forms.TextBox();
            this.tbMinimumTemperature = new System.Windows.Forms.TextBox();
            this.tbN = new System.Windows.Forms.TextBox();
            this.lN = new System.Windows.Forms.Label();
            this.lMinimumTemperature = new System.Windows.Forms.Label();
            this.tbZ = new System.Windows.Forms.TextBox();
            this.lZ = new System.Windows.Forms.Label();
            this.lCutoffF0 = new System.Windows.Forms.Label();
            this.tpInfo = new System.Windows.Forms.TabPage();
            this.gbInfo = new System.Windows.Forms.GroupBox();
            this.tbOperator = new System.Windows.Forms.TextBox();
            this.lNote = new System.Windows.Forms.Label();
            this.tbProductCode = new System.Windows.Forms.TextBox();
            this.tbNote = new System.Windows.Forms.TextBox();
            this.lProductCode = new System.Windows.Forms.Label();
            this.lOperator = new System.Windows.Forms.Label();
            this.tbReportNumber = new System.Windows.Forms.TextBox();
            this.lBatchNumber = new System.Windows.Forms.Label();
            this.lReportNumber = new System.Windows.Forms.Label();
            this.tbBatchNumber = new System.Windows.Forms.TextBox();
            this.tbValidationProgram = new System.Windows.Forms.TextBox();
            this.lNominalTemperature = new System.Windows.Forms.Label();
            this.lValidationProgram = new System.Windows.Forms.Label();
            this.tbNominalTemperature = new System.Windows.Forms.TextBox();
            this.gbSender = new System.Windows.Forms.GroupBox();
            this.bCertificate = new System.Windows.Forms.Button();
            this.tbDExpiry = new System.Windows.Forms.TextBox();
            this.lDExpiry = new System.Windows.Forms.Label();
            this.tbDSerialNumber = new System.Windows.Forms.TextBox();
            this.lDSerialNumber = new System.Windows.Forms.Label();
            this.tbDRadioNode = new System.Windows.Forms.TextBox();
            this.lDRadioNode = new System.Windows.Forms.Label();
            this.tbDescription = new System.Windows.Forms.TextBox();
            this.lName = new System.Windows.Forms.Label();
            this.printDialog = new System.Windows.Forms.PrintDialog();
            this.printPreviewDialog = new System.Windows.Forms.PrintPreviewDialog();
            this.tcMain.SuspendLayout();
            this.tpGraph.SuspendLayout();
            this.gbLegends.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chart1)).BeginInit();
            this.tpData.SuspendLayout();
            this.gbPressureStatistics.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvDataPressure)).BeginInit();
            this.gbTemperatureStatistics.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvDataTemperature)).BeginInit();
            this.tpAnalysis.SuspendLayout();
            this.gbProcessInfo.SuspendLayout();
            this.gbResults.SuspendLayout();
            this.gbSettings.SuspendLayout();
            this.tpInfo.SuspendLayout();
            this.gbInfo.SuspendLayout();
            this.gbSender.SuspendLayout();
            this.SuspendLayout();
            // 
            // tcMain
            // 
            this.tcMain.Controls.Add(this.tpGraph);
            this.tcMain.Controls.Add(this.tpData);
            this.tcMain.Controls.Add(this.tpAnalysis);
            this.tcMain.Controls.Add(this.tpInfo);
            this.tcMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tcMain.Location = new System.Drawing.Point(0, 0);
            this.tcMain.Multiline = true;
            this.tcMain.Name = "tcMain";
            this.tcMain.SelectedIndex = 0;
            this.tcMain.Size = new System.Drawing.Size(862, 428);
            this.tcMain.TabIndex = 1;
            // 
            // tpGraph
            // 
            this.tpGraph.Controls.Add(this.gbLegends);
            this.tpGraph.Controls.Add(this.chart1);
            this.tpGraph.Location = new System.Drawing.Point(4, 22);
            this.tpGraph.Name = "tpGraph";
            this.tpGraph.Padding = new System.Windows.Forms.Padding(3);
            this.tpGraph.Size = new System.Drawing.Size(854, 402);
            this.tpGraph.TabIndex = 0;
            this.tpGraph.Text = "Graph";
            this.tpGraph.UseVisualStyleBackColor = true;
            // 
            // gbLegends
            // 
            this.gbLegends.Controls.Add(this.lTarget);
            this.gbLegends.Controls.Add(this.lPreTarget);
            this.gbLegends.Controls.Add(this.lF0);
            this.gbLegends.Controls.Add(this.lCutoff);
            this.gbLegends.Controls.Add(this.lTemperature);
            this.gbLegends.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.gbLegends.Location = new System.Drawing.Point(3, 358);
            this.gbLegends.Name = "gbLegends";
            this.gbLegends.Size = new System.Drawing.Size(848, 41);
            this.gbLegends.TabIndex = 1;
            this.gbLegends.TabStop = false;
            this.gbLegends.Text = "Info";
            // 
            // lTarget
            // 
            this.lTarget.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(250)))), ((int)(((byte)(0)))));
            this.lTarget.ForeColor = System.Drawing.Color.Black;
            this.lTarget.Location = new System.Drawing.Point(570, 16);
            this.lTarget.Name = "lTarget";
            this.lTarget.Size = new System.Drawing.Size(140, 20);
            this.lTarget.TabIndex = 4;
            this.lTarget.Text = "Target (Minutes)";
            this.lTarget.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lPreTarget
            // 
            this.lPreTarget.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(250)))), ((int)(((byte)(250)))), ((int)(((byte)(0)))));
            this.lPreTarget.ForeColor = System.Drawing.Color.Black;
            this.lPreTarget.Location = new System.Drawing.Point(424, 16);
            this.lPreTarget.Name = "lPreTarget";
            this.lPreTarget.Size = new System.Drawing.Size(140, 20);
            this.lPreTarget.TabIndex = 3;
            this.lPreTarget.Text = "Pretarget (Minutes)";
            this.lPreTarget.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lF0
            // 
            this.lF0.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(250)))), ((int)(((byte)(128)))), ((int)(((byte)(0)))));
            this.lF0.ForeColor = System.Drawing.Color.White;
            this.lF0.Location = new System.Drawing.Point(288, 16);
            this.lF0.Name = "lF0";
            this.lF0.Size = new System.Drawing.Size(130, 20);
            this.lF0.TabIndex = 2;
            this.lF0.Text = "F0/PU (Minutes)";
            this.lF0.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lCutoff
            // 
            this.lCutoff.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(250)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.lCutoff.ForeColor = System.Drawing.Color.White;
            this.lCutoff.Location = new System.Drawing.Point(142, 16);
            this.lCutoff.Name = "lCutoff";
            this.lCutoff.Size = new System.Drawing.Size(140, 20);
            this.lCutoff.TabIndex = 1;
            this.lCutoff.Text = "Cutoff (°C)";
            this.lCutoff.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lTemperature
            // 
            this.lTemperature.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(250)))));
            this.lTemperature.ForeColor = System.Drawing.Color.White;
            this.lTemperature.Location = new System.Drawing.Point(6, 16);
            this.lTemperature.Name = "lTemperature";
            this.lTemperature.Size = new System.Drawing.Size(130, 20);
            this.lTemperature.TabIndex = 0;
            this.lTemperature.Text = "Temperature (°C)";
            this.lTemperature.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // chart1
            // 
            this.chart1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.chart1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(233)))), ((int)(((byte)(238)))), ((int)(((byte)(239)))));
            chartArea1.AxisX.MajorGrid.Interval = 0D;
            chartArea1.AxisX.MajorGrid.LineColor = System.Drawing.Color.LightGray;
            chartArea1.AxisX.MajorTickMark.Interval = 0D;
            chartArea1.AxisY.IsStartedFromZero = false;
            chartArea1.AxisY.LabelStyle.Format = "##0.00";
            chartArea1.AxisY.MajorGrid.LineColor = System.Drawing.Color.LightGray;
            chartArea1.AxisY.Title = "Temperature (°C)";
            chartArea1.Name = "ChartArea1";
            chartArea2.AxisX.MajorGrid.LineColor = System.Drawing.Color.LightGray;
            chartArea2.AxisY.LabelStyle.Format = "#0.00";
            chartArea2.AxisY.MajorGrid.LineColor = System.Drawing.Color.LightGray;
            chartArea2.AxisY.Title = "F0/PU (Minutes)";
            chartArea2.Name = "ChartArea2";
            this.chart1.ChartAreas.Add(chartArea1);
            this.chart1.ChartAreas.Add(chartArea2);
            this.chart1.Location = new System.Drawing.Point(3, 3);
            this.chart1.Name = "chart1";
            series1.ChartArea = "ChartArea1";
            series1.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.FastLine;
            series1.Legend = "Legend1";
            series1.Name = "Temperatures";
            series1.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Time;
            series2.ChartArea = "ChartArea2";
            series2.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.FastLine;
            series2.Legend = "Legend1";
            series2.Name = "F0PU";
            series2.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Time;
            this.chart1.Series.Add(series1);
            this.chart1.Series.Add(series2);
            this.chart1.Size = new System.Drawing.Size(845, 349);
            this.chart1.TabIndex = 0;
            this.chart1.Text = "chart1";
            // 
            // tpData
            // 
            this.tpData.Controls.Add(this.gbPressureStatistics);
            this.tpData.Controls.Add(this.dgvDataPressure);
            this.tpData.Controls.Add(this.bPrint);
            this.tpData.Controls.Add(this.bExport);
            this.tpData.Controls.Add(this.gbTemperatureStatistics);
            this.tpData.Controls.Add(this.dgvDataTemperature);
            this.tpData.Location = new System.Drawing.Point(4, 22);
            this.tpData.Name = "tpData";
            this.tpData.Padding = new System.Windows.Forms.Padding(3);
            this.tpData.Size = new System.Drawing.Size(854, 402);
            this.tpData.TabIndex = 1;
            this.tpData.Text = "Data";
            this.tpData.UseVisualStyleBackColor = true;
            // 
            // gbPressureStatistics
            // 
            this.gbPressureStatistics.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.gbPressureStatistics.Controls.Add(this.tbPCount);
            this.gbPressureStatistics.Controls.Add(this.tbPMin);
            this.gbPressureStatistics.Controls.Add(this.lPCount);
            this.gbPressureStatistics.Controls.Add(this.lPMax);
            this.gbPressureStatistics.Controls.Add(this.tbPMax);
            this.gbPressureStatistics.Controls.Add(this.lPMin);
            this.gbPressureStatistics.Location = new System.Drawing.Point(420, 322);
            this.gbPressureStatistics.Name = "gbPressureStatistics";
            this.gbPressureStatistics.Size = new System.Drawing.Size(425, 72);
            this.gbPressureStatistics.TabIndex = 5;
            this.gbPressureStatistics.TabStop = false;
            this.gbPressureStatistics.Text = "Pressure Statistics";
            // 
            // tbPCount
            // 
            this.tbPCount.Location = new System.Drawing.Point(305, 42);
            this.tbPCount.Name = "tbPCount";
            this.tbPCount.ReadOnly = true;
            this.tbPCount.Size = new System.Drawing.Size(105, 20);
            this.tbPCount.TabIndex = 25;
            // 
            // tbPMin
            // 
            this.tbPMin.Location = new System.Drawing.Point(100, 19);
            this.tbPMin.Name = "tbPMin";
            this.tbPMin.ReadOnly = true;
            this.tbPMin.Size = new System.Drawing.Size(105, 20);
            this.tbPMin.TabIndex = 15;
            // 
            // lPCount
            // 
            this.lPCount.AutoSize = true;
            this.lPCount.Location = new System.Drawing.Point(211, 45);
            this.lPCount.Name = "lPCount";
            this.lPCount.Size = new System.Drawing.Size(67, 13);
            this.lPCount.TabIndex = 24;
            this.lPCount.Text = "Press. Count";
            // 
            // lPMax
            // 
            this.lPMax.AutoSize = true;
            this.lPMax.Location = new System.Drawing.Point(211, 22);
            this.lPMax.Name = "lPMax";
            this.lPMax.Size = new System.Drawing.Size(61, 13);
            this.lPMax.TabIndex = 12;
            this.lPMax.Text = "Max P (bar)";
            // 
            // tbPMax
            // 
            this.tbPMax.Location = new System.Drawing.Point(305, 19);
            this.tbPMax.Name = "tbPMax";
            this.tbPMax.ReadOnly = true;
            this.tbPMax.Size = new System.Drawing.Size(105, 20);
            this.tbPMax.TabIndex = 13;
            // 
            // lPMin
            // 
            this.lPMin.AutoSize = true;
            this.lPMin.Location = new System.Drawing.Point(6, 22);
            this.lPMin.Name = "lPMin";
            this.lPMin.Size = new System.Drawing.Size(58, 13);
            this.lPMin.TabIndex = 14;
            this.lPMin.Text = "Min P (bar)";
            // 
            // dgvDataPressure
            // 
            this.dgvDataPressure.AllowUserToAddRows = false;
            this.dgvDataPressure.AllowUserToDeleteRows = false;
            this.dgvDataPressure.AllowUserToResizeRows = false;
            this.dgvDataPressure.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right))));
            this.dgvDataPressure.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dgvDataPressure.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvDataPressure.Location = new System.Drawing.Point(420, 7);
            this.dgvDataPressure.Name = "dgvDataPressure";
            this.dgvDataPressure.ReadOnly = true;
            this.dgvDataPressure.RowHeadersVisible = false;
            this.dgvDataPressure.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvDataPressure.Size = new System.Drawing.Size(425, 168);
            this.dgvDataPressure.TabIndex = 4;
            this.dgvDataPressure.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.dgvDataPressure_CellFormatting);
            // 
            // bPrint
            // 
            this.bPrint.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.bPrint.Image = ((System.Drawing.Image)(resources.GetObject("bPrint.Image")));
            this.bPrint.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.bPrint.Location = new System.Drawing.Point(304, 339);
            this.bPrint.Name = "bPrint";
            this.bPrint.Size = new System.Drawing.Size(110, 55);
            this.bPrint.TabIndex = 3;
            this.bPrint.Text = "   &Print";
            this.bPrint.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.bPrint.UseVisualStyleBackColor = true;
            this.bPrint.Click += new System.EventHandler(this.bPrint_Click);
            // 
            // bExport
            // 
            this.bExport.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.bExport.Image = ((System.Drawing.Image)(resources.GetObject("bExport.Image")));
            this.bExport.Location = new System.Drawing.Point(7, 339);
            this.bExport.Name = "bExport";
            this.bExport.Size = new System.Drawing.Size(110, 55);
            this.bExport.TabIndex = 2;
            this.bExport.Text = "  E&xport";
            this.bExport.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.bExport.UseVisualStyleBackColor = true;
            this.bExport.Click += new System.EventHandler(this.bExport_Click);
            // 
            // gbTemperatureStatistics
            // 
            this.gbTemperatureStatistics.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.gbTemperatureStatistics.Controls.Add(this.tbTCount);
            this.gbTemperatureStatistics.Controls.Add(this.lTCount);
            this.gbTemperatureStatistics.Controls.Add(this.tbRate);
            this.gbTemperatureStatistics.Controls.Add(this.lbRate);
            this.gbTemperatureStatistics.Controls.Add(this.tbFinalF0);
            this.gbTemperatureStatistics.Controls.Add(this.lFinalF0);
            this.gbTemperatureStatistics.Controls.Add(this.tbTMin);
            this.gbTemperatureStatistics.Controls.Add(this.lTMin);
            this.gbTemperatureStatistics.Controls.Add(this.tbTMax);
            this.gbTemperatureStatistics.Controls.Add(this.lTMax);
            this.gbTemperatureStatistics.Controls.Add(this.tbLength);
            this.gbTemperatureStatistics.Controls.Add(this.lLength);
            this.gbTemperatureStatistics.Controls.Add(this.tbStop);
            this.gbTemperatureStatistics.Controls.Add(this.lStop);
            this.gbTemperatureStatistics.Controls.Add(this.tbStarted);
            this.gbTemperatureStatistics.Controls.Add(this.lStarted);
            this.gbTemperatureStatistics.Location = new System.Drawing.Point(420, 186);
            this.gbTemperatureStatistics.Name = "gbTemperatureStatistics";
            this.gbTemperatureStatistics.Size = new System.Drawing.Size(425, 130);
            this.gbTemperatureStatistics.TabIndex = 1;
            this.gbTemperatureStatistics.TabStop = false;
            this.gbTemperatureStatistics.Text = "Temperature Statistics";
            // 
            // tbTCount
            // 
            this.tbTCount.Location = new System.Drawing.Point(305, 97);
            this.tbTCount.Name = "tbTCount";
            this.tbTCount.ReadOnly = true;
            this.tbTCount.Size = new System.Drawing.Size(105, 20);
            this.tbTCount.TabIndex = 19;
            // 
            // lTCount
            // 
            this.lTCount.AutoSize = true;
            this.lTCount.Location = new System.Drawing.Point(211, 100);
            this.lTCount.Name = "lTCount";
            this.lTCount.Size = new System.Drawing.Size(68, 13);
            this.lTCount.TabIndex = 18;
            this.lTCount.Text = "Temp. Count";
            // 
            // tbRate
            // 
            this.tbRate.Location = new System.Drawing.Point(280, 19);
            this.tbRate.Name = "tbRate";
            this.tbRate.ReadOnly = true;
            this.tbRate.Size = new System.Drawing.Size(130, 20);
            this.tbRate.TabIndex = 17;
            // 
            // lbRate
            // 
            this.lbRate.AutoSize = true;
            this.lbRate.Location = new System.Drawing.Point(211, 22);
            this.lbRate.Name = "lbRate";
            this.lbRate.Size = new System.Drawing.Size(33, 13);
            this.lbRate.TabIndex = 16;
            this.lbRate.Text = "Rate ";
            // 
            // tbFinalF0
            // 
            this.tbFinalF0.Location = new System.Drawing.Point(100, 97);
            this.tbFinalF0.Name = "tbFinalF0";
            this.tbFinalF0.ReadOnly = true;
            this.tbFinalF0.Size = new System.Drawing.Size(105, 20);
            this.tbFinalF0.TabIndex = 11;
            // 
            // lFinalF0
            // 
            this.lFinalF0.AutoSize = true;
            this.lFinalF0.Location = new System.Drawing.Point(6, 100);
            this.lFinalF0.Name = "lFinalF0";
            this.lFinalF0.Size = new System.Drawing.Size(88, 13);
            this.lFinalF0.TabIndex = 10;
            this.lFinalF0.Text = "Final F0 (MM:SS)";
            // 
            // tbTMin
            // 
            this.tbTMin.Location = new System.Drawing.Point(100, 71);
            this.tbTMin.Name = "tbTMin";
            this.tbTMin.ReadOnly = true;
            this.tbTMin.Size = new System.Drawing.Size(105, 20);
            this.tbTMin.TabIndex = 9;
            // 
            // lTMin
            // 
            this.lTMin.AutoSize = true;
            this.lTMin.Location = new System.Drawing.Point(6, 74);
            this.lTMin.Name = "lTMin";
            this.lTMin.Size = new System.Drawing.Size(54, 13);
            this.lTMin.TabIndex = 8;
            this.lTMin.Text = "Min T (°C)";
            // 
            // tbTMax
            // 
            this.tbTMax.Location = new System.Drawing.Point(305, 71);
            this.tbTMax.Name = "tbTMax";
            this.tbTMax.ReadOnly = true;
            this.tbTMax.Size = new System.Drawing.Size(105, 20);
            this.tbTMax.TabIndex = 7;
            // 
            // lTMax
            // 
            this.lTMax.AutoSize = true;
            this.lTMax.Location = new System.Drawing.Point(211, 74);
            this.lTMax.Name = "lTMax";
            this.lTMax.Size = new System.Drawing.Size(60, 13);
            this.lTMax.TabIndex = 6;
            this.lTMax.Text = "Max T (°C) ";
            // 
            // tbLength
            // 
            this.tbLength.Location = new System.Drawing.Point(280, 45);
            this.tbLength.Name = "tbLength";
            this.tbLength.ReadOnly = true;
            this.tbLength.Size = new System.Drawing.Size(130, 20);
            this.tbLength.TabIndex = 5;
            // 
            // lLength
            // 
            this.lLength.AutoSize = true;
            this.lLength.Location = new System.Drawing.Point(211, 48);
            this.lLength.Name = "lLength";
            this.lLength.Size = new System.Drawing.Size(40, 13);
            this.lLength.TabIndex = 4;
            this.lLength.Text = "Length";
            // 
            // tbStop
            // 
            this.tbStop.Location = new System.Drawing.Point(75, 45);
            this.tbStop.Name = "tbStop";
            this.tbStop.ReadOnly = true;
            this.tbStop.Size = new System.Drawing.Size(130, 20);
            this.tbStop.TabIndex = 3;
            // 
            // lStop
            // 
            this.lStop.AutoSize = true;
            this.lStop.Location = new System.Drawing.Point(6, 48);
            this.lStop.Name = "lStop";
            this.lStop.Size = new System.Drawing.Size(47, 13);
            this.lStop.TabIndex = 2;
            this.lStop.Text = "Stopped";
            // 
            // tbStarted
            // 
            this.tbStarted.Location = new System.Drawing.Point(75, 19);
            this.tbStarted.Name = "tbStarted";
            this.tbStarted.ReadOnly = true;
            this.tbStarted.Size = new System.Drawing.Size(130, 20);
            this.tbStarted.TabIndex = 1;
            // 
            // lStarted
            // 
            this.lStarted.AutoSize = true;
            this.lStarted.Location = new System.Drawing.Point(6, 22);
            this.lStarted.Name = "lStarted";
            this.lStarted.Size = new System.Drawing.Size(44, 13);
            this.lStarted.TabIndex = 0;
            this.lStarted.Text = "Started ";
            // 
            // dgvDataTemperature
            // 
            this.dgvDataTemperature.AllowUserToAddRows = false;
            this.dgvDataTemperature.AllowUserToDeleteRows = false;
            this.dgvDataTemperature.AllowUserToResizeRows = false;
            this.dgvDataTemperature.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dgvDataTemperature.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dgvDataTemperature.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvDataTemperature.Location = new System.Drawing.Point(7, 6);
            this.dgvDataTemperature.Name = "dgvDataTemperature";
            this.dgvDataTemperature.ReadOnly = true;
            this.dgvDataTemperature.RowHeadersVisible = false;
            this.dgvDataTemperature.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvDataTemperature.Size = new System.Drawing.Size(407, 327);
            this.dgvDataTemperature.TabIndex = 0;
            this.dgvDataTemperature.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.dgvData_CellFormatting);
            // 
            // tpAnalysis
            // 
            this.tpAnalysis.Controls.Add(this.gbProcessInfo);
            this.tpAnalysis.Controls.Add(this.gbResults);
            this.tpAnalysis.Controls.Add(this.gbSettings);
            this.tpAnalysis.Location = new System.Drawing.Point(4, 22);
            this.tpAnalysis.Name = "tpAnalysis";
            this.tpAnalysis.Padding = new System.Windows.Forms.Padding(3);
            this.tpAnalysis.Size = new System.Drawing.Size(854, 402);
            this.tpAnalysis.TabIndex = 2;
            this.tpAnalysis.Text = "Analysis";
            this.tpAnalysis.UseVisualStyleBackColor = true;
            // 
            // gbProcessInfo
            // 
            this.gbProcessInfo.Controls.Add(this.lTargetF0);
            this.gbProcessInfo.Controls.Add(this.lAnalysisNominalTemperature);
            this.gbProcessInfo.Controls.Add(this.tbAnalysisNominalTemperature);
            this.gbProcessInfo.Controls.Add(this.tbTargetF0MM);
            this.gbProcessInfo.Dock = System.Windows.Forms.DockStyle.Top;
            this.gbProcessInfo.Location = new System.Drawing.Point(3, 216);
            this.gbProcessInfo.Name = "gbProcessInfo";
            this.gbProcessInfo.Size = new System.Drawing.Size(848, 58);
            this.gbProcessInfo.TabIndex = 7;
            this.gbProcessInfo.TabStop = false;
            this.gbProcessInfo.Text = "Process Info";
            // 
            // lTargetF0
            // 
            this.lTargetF0.AutoSize = true;
            this.lTargetF0.Location = new System.Drawing.Point(6, 27);
            this.lTargetF0.Name = "lTargetF0";
            this.lTargetF0.Size = new System.Drawing.Size(97, 13);
            this.lTargetF0.TabIndex = 1;
            this.lTargetF0.Text = "Target F0 (MM:SS)";
            // 
            // lAnalysisNominalTemperature
            // 
            this.lAnalysisNominalTemperature.AutoSize = true;
            this.lAnalysisNominalTemperature.Location = new System.Drawing.Point(168, 27);
            this.lAnalysisNominalTemperature.Name = "lAnalysisNominalTemperature";
            this.lAnalysisNominalTemperature.Size = new System.Drawing.Size(75, 13);
            this.lAnalysisNominalTemperature.TabIndex = 5;
            this.lAnalysisNominalTemperature.Text = "Nominal T (°C)";
            // 
            // tbAnalysisNominalTemperature
            // 
            this.tbAnalysisNominalTemperature.Location = new System.Drawing.Point(249, 23);
            this.tbAnalysisNominalTemperature.Name = "tbAnalysisNominalTemperature";
            this.tbAnalysisNominalTemperature.ReadOnly = true;
            this.tbAnalysisNominalTemperature.Size = new System.Drawing.Size(53, 20);
            this.tbAnalysisNominalTemperature.TabIndex = 6;
            // 
            // tbTargetF0MM
            // 
            this.tbTargetF0MM.Location = new System.Drawing.Point(109, 23);
            this.tbTargetF0MM.Name = "tbTargetF0MM";
            this.tbTargetF0MM.ReadOnly = true;
            this.tbTargetF0MM.Size = new System.Drawing.Size(53, 20);
            this.tbTargetF0MM.TabIndex = 2;
            // 
            // gbResults
            // 
            this.gbResults.Controls.Add(this.tbRF0MM);
            this.gbResults.Controls.Add(this.lRF0);
            this.gbResults.Controls.Add(this.tbMaximumTemperature);
            this.gbResults.Controls.Add(this.lMaxT);
            this.gbResults.Controls.Add(this.tbFLSpan);
            this.gbResults.Controls.Add(this.lIOSpan);
            this.gbResults.Controls.Add(this.tbLIn);
            this.gbResults.Controls.Add(this.lLIn);
            this.gbResults.Controls.Add(this.tbFIn);
            this.gbResults.Controls.Add(this.lFIn);
            this.gbResults.Dock = System.Windows.Forms.DockStyle.Top;
            this.gbResults.Location = new System.Drawing.Point(3, 53);
            this.gbResults.Name = "gbResults";
            this.gbResults.Size = new System.Drawing.Size(848, 163);
            this.gbResults.TabIndex = 1;
            this.gbResults.TabStop = false;
            this.gbResults.Text = "Results";
            // 
            // tbRF0MM
            // 
            this.tbRF0MM.Location = new System.Drawing.Point(201, 132);
            this.tbRF0MM.Name = "tbRF0MM";
            this.tbRF0MM.ReadOnly = true;
            this.tbRF0MM.Size = new System.Drawing.Size(226, 20);
            this.tbRF0MM.TabIndex = 14;
            // 
            // lRF0
            // 
            this.lRF0.AutoSize = true;
            this.lRF0.Location = new System.Drawing.Point(6, 132);
            this.lRF0.Name = "lRF0";
            this.lRF0.Size = new System.Drawing.Size(90, 13);
            this.lRF0.TabIndex = 13;
            this.lRF0.Text = "Total F0 (MM:SS)";
            // 
            // tbMaximumTemperature
            // 
            this.tbMaximumTemperature.Location = new System.Drawing.Point(201, 103);
            this.tbMaximumTemperature.Name = "tbMaximumTemperature";
            this.tbMaximumTemperature.ReadOnly = true;
            this.tbMaximumTemperature.Size = new System.Drawing.Size(226, 20);
            this.tbMaximumTemperature.TabIndex = 12;
            // 
            // lMaxT
            // 
            this.lMaxT.AutoSize = true;
            this.lMaxT.Location = new System.Drawing.Point(6, 106);
            this.lMaxT.Name = "lMaxT";
            this.lMaxT.Size = new System.Drawing.Size(181, 13);
            this.lMaxT.TabIndex = 11;
            this.lMaxT.Text = "Maximum Temperature Reached (°C)";
            // 
            // tbFLSpan
            // 
            this.tbFLSpan.Location = new System.Drawing.Point(201, 77);
            this.tbFLSpan.Name = "tbFLSpan";
            this.tbFLSpan.ReadOnly = true;
            this.tbFLSpan.Size = new System.Drawing.Size(226, 20);
            this.tbFLSpan.TabIndex = 10;
            // 
            // lIOSpan
            // 
            this.lIOSpan.AutoSize = true;
            this.lIOSpan.Location = new System.Drawing.Point(6, 80);
            this.lIOSpan.Name = "lIOSpan";
            this.lIOSpan.Size = new System.Drawing.Size(71, 13);
            this.lIOSpan.TabIndex = 9;
            this.lIOSpan.Text = "Time Elapsed";
            // 
            // tbLIn
            // 
            this.tbLIn.Location = new System.Drawing.Point(201, 51);
            this.tbLIn.Name = "tbLIn";
            this.tbLIn.ReadOnly = true;
            this.tbLIn.Size = new System.Drawing.Size(226, 20);
            this.tbLIn.TabIndex = 8;
            // 
            // lLIn
            // 
            this.lLIn.AutoSize = true;
            this.lLIn.Location = new System.Drawing.Point(6, 54);
            this.lLIn.Name = "lLIn";
            this.lLIn.Size = new System.Drawing.Size(190, 13);
            this.lLIn.TabIndex = 7;
            this.lLIn.Text = "Last Temperature Above F0 Cutoff (°C)";
            // 
            // tbFIn
            // 
            this.tbFIn.Location = new System.Drawing.Point(201, 25);
            this.tbFIn.Name = "tbFIn";
            this.tbFIn.ReadOnly = true;
            this.tbFIn.Size = new System.Drawing.Size(226, 20);
            this.tbFIn.TabIndex = 6;
            // 
            // lFIn
            // 
            this.lFIn.AutoSize = true;
            this.lFIn.Location = new System.Drawing.Point(6, 28);
            this.lFIn.Name = "lFIn";
            this.lFIn.Size = new System.Drawing.Size(189, 13);
            this.lFIn.TabIndex = 5;
            this.lFIn.Text = "First Temperature Above F0 Cutoff (°C)";
            // 
            // gbSettings
            // 
            this.gbSettings.Controls.Add(this.tbCutoffF0);
            this.gbSettings.Controls.Add(this.tbMinimumTemperature);
            this.gbSettings.Controls.Add(this.tbN);
            this.gbSettings.Controls.Add(this.lN);
            this.gbSettings.Controls.Add(this.lMinimumTemperature);
            this.gbSettings.Controls.Add(this.tbZ);
            this.gbSettings.Controls.Add(this.lZ);
            this.gbSettings.Controls.Add(this.lCutoffF0);
            this.gbSettings.Dock = System.Windows.Forms.DockStyle.Top;
            this.gbSettings.Location = new System.Drawing.Point(3, 3);
            this.gbSettings.Name = "gbSettings";
            this.gbSettings.Size = new System.Drawing.Size(848, 50);
            this.gbSettings.TabIndex = 0;
            this.gbSettings.TabStop = false;
            this.gbSettings.Text = "Settings";
            // 
            // tbCutoffF0
            // 
            this.tbCutoffF0.Location = new System.Drawing.Point(280, 18);
            this.tbCutoffF0.Name = "tbCutoffF0";
            this.tbCutoffF0.ReadOnly = true;
            this.tbCutoffF0.Size = new System.Drawing.Size(53, 20);
            this.tbCutoffF0.TabIndex = 4;
            // 
            // tbMinimumTemperature
            // 
            this.tbMinimumTemperature.Location = new System.Drawing.Point(402, 18);
            this.tbMinimumTemperature.Name = "tbMinimumTemperature";
            this.tbMinimumTemperature.ReadOnly = true;
            this.tbMinimumTemperature.Size = new System.Drawing.Size(53, 20);
            this.tbMinimumTemperature.TabIndex = 12;
            // 
            // tbN
            // 
            this.tbN.Location = new System.Drawing.Point(145, 18);
            this.tbN.Name = "tbN";
            this.tbN.ReadOnly = true;
            this.tbN.Size = new System.Drawing.Size(53, 20);
            this.tbN.TabIndex = 10;
            // 
            // lN
            // 
            this.lN.AutoSize = true;
            this.lN.Location = new System.Drawing.Point(104, 22);
            this.lN.Name = "lN";
            this.lN.Size = new System.Drawing.Size(35, 13);
            this.lN.TabIndex = 9;
            this.lN.Text = "N (°C)";
            // 
            // lMinimumTemperature
            // 
            this.lMinimumTemperature.AutoSize = true;
            this.lMinimumTemperature.Location = new System.Drawing.Point(339, 22);
            this.lMinimumTemperature.Name = "lMinimumTemperature";
            this.lMinimumTemperature.Size = new System.Drawing.Size(57, 13);
            this.lMinimumTemperature.TabIndex = 11;
            this.lMinimumTemperature.Text = "Min. T (°C)";
            // 
            // tbZ
            // 
            this.tbZ.Location = new System.Drawing.Point(45, 18);
            this.tbZ.Name = "tbZ";
            this.tbZ.ReadOnly = true;
            this.tbZ.Size = new System.Drawing.Size(53, 20);
            this.tbZ.TabIndex = 8;
            // 
            // lZ
            // 
            this.lZ.AutoSize = true;
            this.lZ.Location = new System.Drawing.Point(5, 22);
            this.lZ.Name = "lZ";
            this.lZ.Size = new System.Drawing.Size(34, 13);
            this.lZ.TabIndex = 7;
            this.lZ.Text = "Z (°C)";
            // 
            // lCutoffF0
            // 
            this.lCutoffF0.AutoSize = true;
            this.lCutoffF0.Location = new System.Drawing.Point(204, 22);
            this.lCutoffF0.Name = "lCutoffF0";
            this.lCutoffF0.Size = new System.Drawing.Size(70, 13);
            this.lCutoffF0.TabIndex = 3;
            this.lCutoffF0.Text = "F0 Cutoff (°C)";
            // 
            // tpInfo
            // 
            this.tpInfo.Controls.Add(this.gbInfo);
            this.tpInfo.Controls.Add(this.gbSender);
            this.tpInfo.Controls.Add(this.tbDescription);
            this.tpInfo.Controls.Add(this.lName);
            this.tpInfo.Location = new System.Drawing.Point(4, 22);
            this.tpInfo.Name = "tpInfo";
            this.tpInfo.Padding = new System.Windows.Forms.Padding(3);
            this.tpInfo.Size = new System.Drawing.Size(854, 402);
            this.tpInfo.TabIndex = 3;
            this.tpInfo.Text = "Info";
            this.tpInfo.UseVisualStyleBackColor = true;
            // 
            // gbInfo
            // 
            this.gbInfo.Controls.Add(this.tbOperator);
            this.gbInfo.Controls.Add(this.lNote);
            this.gbInfo.Controls.Add(this.tbProductCode);
            this.gbInfo.Controls.Add(this.tbNote);
            this.gbInfo.Controls.Add(this.lProductCode);
            this.gbInfo.Controls.Add(this.lOperator);
            this.gbInfo.Controls.Add(this.tbReportNumber);
            this.gbInfo.Controls.Add(this.lBatchNumber);
            this.gbInfo.Controls.Add(this.lReportNumber);
            this.gbInfo.Controls.Add(this.tbBatchNumber);
            this.gbInfo.Controls.Add(this.tbValidationProgram);
            this.gbInfo.Controls.Add(this.lNominalTemperature);
            this.gbInfo.Controls.Add(this.lValidationProgram);
            this.gbInfo.Controls.Add(this.tbNominalTemperature);
            this.gbInfo.Location = new System.Drawing.Point(6, 37);
            this.gbInfo.Name = "gbInfo";
            this.gbInfo.Size = new System.Drawing.Size(404, 354);
            this.gbInfo.TabIndex = 47;
            this.gbInfo.TabStop = false;
            this.gbInfo.Text = "Process Info";
            // 
            // tbOperator
            // 
            this.tbOperator.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbOperator.Location = new System.Drawing.Point(152, 19);
            this.tbOperator.Name = "tbOperator";
            this.tbOperator.ReadOnly = true;
            this.tbOperator.Size = new System.Drawing.Size(246, 20);
            this.tbOperator.TabIndex = 35;
            // 
            // lNote
            // 
            this.lNote.AutoSize = true;
            this.lNote.Location = new System.Drawing.Point(18, 175);
            this.lNote.Name = "lNote";
            this.lNote.Size = new System.Drawing.Size(35, 13);
            this.lNote.TabIndex = 32;
            this.lNote.Text = "Notes";
            // 
            // tbProductCode
            // 
            this.tbProductCode.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbProductCode.Location = new System.Drawing.Point(152, 149);
            this.tbProductCode.Name = "tbProductCode";
            this.tbProductCode.ReadOnly = true;
            this.tbProductCode.Size = new System.Drawing.Size(246, 20);
            this.tbProductCode.TabIndex = 45;
            // 
            // tbNote
            // 
            this.tbNote.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbNote.Location = new System.Drawing.Point(152, 175);
            this.tbNote.Multiline = true;
            this.tbNote.Name = "tbNote";
            this.tbNote.ReadOnly = true;
            this.tbNote.Size = new System.Drawing.Size(246, 171);
            this.tbNote.TabIndex = 33;
            // 
            // lProductCode
            // 
            this.lProductCode.AutoSize = true;
            this.lProductCode.Location = new System.Drawing.Point(18, 152);
            this.lProductCode.Name = "lProductCode";
            this.lProductCode.Size = new System.Drawing.Size(72, 13);
            this.lProductCode.TabIndex = 44;
            this.lProductCode.Text = "Product Code";
            // 
            // lOperator
            // 
            this.lOperator.AutoSize = true;
            this.lOperator.Location = new System.Drawing.Point(18, 22);
            this.lOperator.Name = "lOperator";
            this.lOperator.Size = new System.Drawing.Size(48, 13);
            this.lOperator.TabIndex = 34;
            this.lOperator.Text = "Operator";
            // 
            // tbReportNumber
            // 
            this.tbReportNumber.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
             | System.Windows.Forms.AnchorStyles.Right)));
            this.tbReportNumber.Location = new System.Drawing.Point(152, 123);
            this.tbReportNumber.Name = "tbReportNumber";
            this.tbReportNumber.ReadOnly = true;
            this.tbReportNumber.Size = new System.Drawing.Size(246, 20);
            this.tbReportNumber.TabIndex = 43;
            // 
            // lBatchNumber
            // 
            this.lBatchNumber.AutoSize = true;
            this.lBatchNumber.Location = new System.Drawing.Point(18, 48);
            this.lBatchNumber.Name = "lBatchNumber";
            this.lBatchNumber.Size = new System.Drawing.Size(49, 13);
            this.lBatchNumber.TabIndex = 36;
            this.lBatchNumber.Text = "Batch N.";
            // 
            // lReportNumber
            // 
            this.lReportNumber.AutoSize = true;
            this.lReportNumber.Location = new System.Drawing.Point(18, 126);
            this.lReportNumber.Name = "lReportNumber";
            this.lReportNumber.Size = new System.Drawing.Size(79, 13);
            this.lReportNumber.TabIndex = 42;
            this.lReportNumber.Text = "Report Number";
            // 
            // tbBatchNumber
            // 
            this.tbBatchNumber.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbBatchNumber.Location = new System.Drawing.Point(152, 45);
            this.tbBatchNumber.Name = "tbBatchNumber";
            this.tbBatchNumber.ReadOnly = true;
            this.tbBatchNumber.Size = new System.Drawing.Size(246, 20);
            this.tbBatchNumber.TabIndex = 37;
            // 
            // tbValidationProgram
            // 
            this.tbValidationProgram.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbValidationProgram.Location = new System.Drawing.Point(152, 97);
            this.tbValidationProgram.Name = "tbValidationProgram";
            this.tbValidationProgram.ReadOnly = true;
            this.tbValidationProgram.Size = new System.Drawing.Size(246, 20);
            this.tbValidationProgram.TabIndex = 41;
            // 
            // lNominalTemperature
            // 
            this.lNominalTemperature.AutoSize = true;
            this.lNominalTemperature.Location = new System.Drawing.Point(18, 74);
            this.lNominalTemperature.Name = "lNominalTemperature";
            this.lNominalTemperature.Size = new System.Drawing.Size(128, 13);
            this.lNominalTemperature.TabIndex = 38;
            this.lNominalTemperature.Text = "Nominal Temperature (°C)";
            // 
            // lValidationProgram
            // 
            this.lValidationProgram.AutoSize = true;
            this.lValidationProgram.Location = new System.Drawing.Point(18, 100);
            this.lValidationProgram.Name = "lValidationProgram";
            this.lValidationProgram.Size = new System.Drawing.Size(95, 13);
            this.lValidationProgram.TabIndex = 40;
            this.lValidationProgram.Text = "Validation Program";
            // 
            // tbNominalTemperature
            // 
            this.tbNominalTemperature.Location = new System.Drawing.Point(152, 71);
            this.tbNominalTemperature.Name = "tbNominalTemperature";
            this.tbNominalTemperature.ReadOnly = true;
            this.tbNominalTemperature.Size = new System.Drawing.Size(71, 20);
            this.tbNominalTemperature.TabIndex = 39;
            // 
            // gbSender
            // 
            this.gbSender.Controls.Add(this.bCertificate);
            this.gbSender.Controls.Add(this.tbDExpiry);
            this.gbSender.Controls.Add(this.lDExpiry);
            this.gbSender.Controls.Add(this.tbDSerialNumber);
            this.gbSender.Controls.Add(this.lDSerialNumber);
            this.gbSender.Controls.Add(this.tbDRadioNode);
            this.gbSender.Controls.Add(this.lDRadioNode);
            this.gbSender.Location = new System.Drawing.Point(416, 37);
            this.gbSender.Name = "gbSender";
            this.gbSender.Size = new System.Drawing.Size(269, 169);
            this.gbSender.TabIndex = 46;
            this.gbSender.TabStop = false;
            this.gbSender.Text = "Device";
            // 
            // bCertificate
            // 
            this.bCertificate.Enabled = false;
            this.bCertificate.Image = ((System.Drawing.Image)(resources.GetObject("bCertificate.Image")));
            this.bCertificate.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.bCertificate.Location = new System.Drawing.Point(6, 97);
            this.bCertificate.Name = "bCertificate";
            this.bCertificate.Size = new System.Drawing.Size(254, 68);
            this.bCertificate.TabIndex = 6;
            this.bCertificate.Text = "Certificate Of Calibration";
            this.bCertificate.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.bCertificate.UseVisualStyleBackColor = true;
            this.bCertificate.Click += new System.EventHandler(this.bCertificate_Click);
            // 
            // tbDExpiry
            // 
            this.tbDExpiry.Location = new System.Drawing.Point(117, 71);
            this.tbDExpiry.Name = "tbDExpiry";
            this.tbDExpiry.ReadOnly = true;
            this.tbDExpiry.Size = new System.Drawing.Size(146, 20);
            this.tbDExpiry.TabIndex = 5;
            // 
            // lDExpiry
            // 
            this.lDExpiry.AutoSize = true;
            this.lDExpiry.Location = new System.Drawing.Point(6, 74);
            this.lDExpiry.Name = "lDExpiry";
            this.lDExpiry.Size = new System.Drawing.Size(93, 13);
            this.lDExpiry.TabIndex = 4;
            this.lDExpiry.Text = "Calibration Expires";
            // 
            // tbDSerialNumber
            // 
            this.tbDSerialNumber.Location = new System.Drawing.Point(117, 45);
            this.tbDSerialNumber.Name = "tbDSerialNumber";
            this.tbDSerialNumber.ReadOnly = true;
            this.tbDSerialNumber.Size = new System.Drawing.Size(146, 20);
            this.tbDSerialNumber.TabIndex = 3;
            // 
            // lDSerialNumber
            // 
            this.lDSerialNumber.AutoSize = true;
            this.lDSerialNumber.Location = new System.Drawing.Point(6, 48);
            this.lDSerialNumber.Name = "lDSerialNumber";
            this.lDSerialNumber.Size = new System.Drawing.Size(63, 13);
            this.lDSerialNumber.TabIndex = 2;
            this.lDSerialNumber.Text = "Sensor S/N";
            // 
            // tbDRadioNode
            // 
            this.tbDRadioNode.Location = new System.Drawing.Point(117, 19);
            this.tbDRadioNode.Name = "tbDRadioNode";
            this.tbDRadioNode.ReadOnly = true;
            this.tbDRadioNode.Size = new System.Drawing.Size(43, 20);
            this.tbDRadioNode.TabIndex = 1;
            // 
            // lDRadioNode
            // 
            this.lDRadioNode.AutoSize = true;
            this.lDRadioNode.Location = new System.Drawing.Point(6, 22);
            this.lDRadioNode.Name = "lDRadioNode";
            this.lDRadioNode.Size = new System.Drawing.Size(76, 13);
            this.lDRadioNode.TabIndex = 0;
            this.lDRadioNode.Text = "Radio Address";
            // 
            // tbDescription
            // 
            this.tbDescription.Location = new System.Drawing.Point(158, 11);
            this.tbDescription.Name = "tbDescription";
            this.tbDescription.ReadOnly = true;
            this.tbDescription.Size = new System.Drawing.Size(246, 20);
            this.tbDescription.TabIndex = 31;
            // 
            // lName
            // 
            this.lName.AutoSize = true;
            this.lName.Location = new System.Drawing.Point(24, 14);
            this.lName.Name = "lName";
            this.lName.Size = new System.Drawing.Size(44, 13);
            this.lName.TabIndex = 30;
            this.lName.Text = "Product";
            // 
            // printDialog
            // 
            this.printDialog.UseEXDialog = true;
            // 
            // printPreviewDialog
            // 
            this.printPreviewDialog.AutoScrollMargin = new System.Drawing.Size(0, 0);
            this.printPreviewDialog.AutoScrollMinSize = new System.Drawing.Size(0, 0);
            this.printPreviewDialog.ClientSize = new System.Drawing.Size(400, 300);
            this.printPreviewDialog.Enabled = true;
            this.printPreviewDialog.Icon = ((System.Drawing.Icon)(resources.GetObject("printPreviewDialog.Icon")));
            this.printPreviewDialog.Name = "printPreviewDialog";
            this.printPreviewDialog.Visible = false;
            // 
            // Data
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(862, 428);
            this.Controls.Add(this.tcMain);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(792, 436);
            this.Name = "Data";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Data";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Data_FormClosing);
            this.Load += new System.EventHandler(this.Data_Load);
            this.tcMain.ResumeLayout(false);
            this.tpGraph.ResumeLayout(false);
            this.gbLegends.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.chart1)).EndInit();
            this.tpData.ResumeLayout(false);
            this.gbPressureStatistics.ResumeLayout(false);
            this.gbPressureStatistics.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvDataPressure)).EndInit();
            this.gbTemperatureStatistics.ResumeLayout(false);
            this.gbTemperatureStatistics.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvDataTemperature)).EndInit();
            this.tpAnalysis.ResumeLayout(false);
            this.gbProcessInfo.ResumeLayout(false);
            this.gbProcessInfo.PerformLayout();
            this.gbResults.ResumeLayout(false);
            this.gbResults.PerformLayout();
            this.gbSettings.ResumeLayout(false);
            this.gbSettings.PerformLayout();
            this.tpInfo.ResumeLayout(false);
            this.tpInfo.PerformLayout();
            this.gbInfo.ResumeLayout(false);
            this.gbInfo.PerformLayout();
            this.gbSender.ResumeLayout(false);
            this.gbSender.PerformLayout();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Builds only the controls and sets an empty certificate directory; Unit, Process and
        /// ProgramMode keep their defaults.
        /// </summary>
        public Data()
        {
            InitializeComponent();
            CertificateDirectory = "";
        }
        /// <summary>
        /// Main constructor: stores the unit, run, certificate folder and edition. Setting both
        /// counters to zero makes the first AddData2Graph call plot every existing reading.
        /// </summary>
        public Data(string Unit, PROCESS Process, string CertificateDirectory, SECURITY.Security.PROGRAMMODE ProgramMode)
        {
            this.ProgramMode = ProgramMode;
            InitializeComponent();
            this.Process = Process;
            this.Unit = Unit;
            this.CertificateDirectory = CertificateDirectory;
            LastDataTemperatureCount = 0;
            LastDataPressureCount = 0;

        }

        /// <summary>
        /// Runs once when the form first loads. Each setup step sits in its own try block, so a
        /// failure in one (for example a missing column) is reported in a message box and the
        /// remaining steps still run.
        /// </summary>
        private void Data_Load(object sender, EventArgs e)
        {
            this.Text = Unit + "- " + Process.Name;

            try
            {
                TBS = new BindingSource();
                // The grid auto-generates its columns from the reading type, so the column names
                // used below must match that type's property names.
                TBS.DataSource = Process.Temperatures; ;
                dgvDataTemperature.DataSource = TBS;
                dgvDataTemperature.Columns["When"].HeaderText = "Time (HH:MM)";
                dgvDataTemperature.Columns["Temperature"].HeaderText = "Temperature (°C)";
                dgvDataTemperature.Columns["F0"].HeaderText = "F0/PU (MM:SS)";
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Exception", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            try
            {
                PBS = new BindingSource();
                PBS.DataSource = Process.Pressures; ;
                dgvDataPressure.DataSource = PBS;
                // Pressure readings are expected to expose a "When" and a "Pressure" column; a
                // different name throws and is reported by the catch below.
                dgvDataPressure.Columns["When"].HeaderText = "Time (HH:MM)";
                dgvDataPressure.Columns["Pressure"].HeaderText = "Pressure (bar)";
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Exception", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }


            try
            {
                // Plots every reading present at load time, because LastDataTemperatureCount is
                // still zero, and also fills the statistics and analysis boxes.
                AddData2Graph();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Exception", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            try
            {
                // A StripLine with Interval 0 and StripWidth 0 is drawn as a single horizontal
                // line at IntervalOffset, which here is the cutoff temperature on the temperature
                // area.
                chart1.ChartAreas[0].AxisY.StripLines.Clear();
                StripLine Layer = new StripLine();
                Layer.Interval = 0;
                Layer.StripWidth = 0;
                Layer.IntervalOffset = Process.Cutoff;
                Layer.ForeColor = Color.Red;
                Layer.BackColor = Layer.ForeColor;
                Layer.BorderColor = Layer.ForeColor;
                Layer.BorderWidth = 1;
                // The legend label takes the line's colour and text, so the on-screen key and the
                // chart caption always agree.
                lCutoff.BackColor = Layer.BackColor;
                lCutoff.Text = "Cutoff " + Process.Cutoff.ToString("##0.00") + " (°C)";
                Layer.Text = lCutoff.Text;
                Layer.TextAlignment = StringAlignment.Near;
                chart1.ChartAreas[0].AxisY.StripLines.Add(Layer);
                // The axis is raised so the cutoff line is visible: if the maximum is automatic
                // (NaN) or below the cutoff, it becomes cutoff plus 10%, e.g. a cutoff of 121
                // gives 121 + 12.1 = 133.1.
                if (double.IsNaN(chart1.ChartAreas[0].AxisY.Maximum) || chart1.ChartAreas[0].AxisY.Maximum < Process.Cutoff)
                    chart1.ChartAreas[0].AxisY.Maximum = Process.Cutoff + (Process.Cutoff / 10);

                // Target lines are added to the F0 area only outside LITE mode; in LITE mode the
                // matching legend labels are hidden further down.
                if (ProgramMode != SECURITY.Security.PROGRAMMODE.LITE)
                {
                    chart1.ChartAreas[1].AxisY.StripLines.Clear();
                    Layer = new StripLine();
                    Layer.Interval = 0;
                    Layer.StripWidth = 0;
                    // Solid line at the target F0 value, with its caption placed at the far
                    // (bottom) side of the line.
                    Layer.IntervalOffset = Process.Target;
                    Layer.ForeColor = Color.Green;
                    Layer.BackColor = Layer.ForeColor;
                    Layer.BorderColor = Layer.ForeColor;
                    Layer.BorderWidth = 1;
                    lTarget.BackColor = Layer.BackColor;
                    lTarget.Text = "Target " + Process.Target.ToString("##0.##") + " (Minutes)";
                    Layer.Text = lTarget.Text;
                    Layer.TextAlignment = StringAlignment.Near;
                    Layer.TextLineAlignment = StringAlignment.Far;
                    chart1.ChartAreas[1].AxisY.StripLines.Add(Layer);

                    Layer = new StripLine();
                    Layer.Interval = 0;
                    Layer.StripWidth = 0;
                    // Lighter line at target minus pretarget, e.g. Target 15 and PreTarget 3 put
                    // it at 12, marking the approach to the target.
                    Layer.IntervalOffset = Process.Target - Process.PreTarget;
                    Layer.ForeColor = Color.LightGreen;
                    Layer.BackColor = Layer.ForeColor;
                    Layer.BorderColor = Layer.ForeColor;
                    Layer.BorderWidth = 1;
                    lPreTarget.BackColor = Layer.BackColor;
                    lPreTarget.Text = "Pretarget " + (Process.Target - Process.PreTarget).ToString("##0.##") + " (Minutes)";
                    Layer.Text = lPreTarget.Text;
                    Layer.TextAlignment = StringAlignment.Near;
                    chart1.ChartAreas[1].AxisY.StripLines.Add(Layer);

                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Exception", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // Same widening rule as the cutoff, applied to the F0 axis and the target: a Target of
            // 15 with an automatic maximum gives 16.5. It runs outside the try block, so it
            // applies in every edition.
            if (double.IsNaN(chart1.ChartAreas[1].AxisY.Maximum) || chart1.ChartAreas[1].AxisY.Maximum < Process.Target)
                chart1.ChartAreas[1].AxisY.Maximum = Process.Target + (Process.Target / 10);
            // Series colours are normally assigned only when the chart paints; this call assigns
            // them now so the legend labels below can copy them.
            chart1.ApplyPaletteColors();
            lTemperature.BackColor = chart1.Series[0].Color;
            lF0.BackColor = chart1.Series[1].Color;

            // InfoUpdate first, because AnalysisUpdate copies the final F0 text that InfoUpdate
            // writes.
            InfoUpdate();
            AnalysisUpdate();
            // LITE hides every target, pressure, analysis-result, process-info and certificate
            // element; the data is still computed, only not shown.
            if (ProgramMode == SECURITY.Security.PROGRAMMODE.LITE)
            {
                lPreTarget.Visible = false;
                lTarget.Visible = false;
                gbPressureStatistics.Visible = false;
                dgvDataPressure.Visible = false;
                gbResults.Visible = false;
                gbProcessInfo.Visible = false;
                gbInfo.Visible = false;
                bCertificate.Visible = false;
            }
        }
        /// <summary>
        /// Finds the first reading above the cutoff (F), the highest reading from F onward (M), and
        /// the last reading before the temperature first falls below the cutoff again (L). With
        /// readings 100, 122, 125, 121.5, 119 and a cutoff of 121: F = 122, M = 125, L = 121.5. A
        /// reading exactly equal to the cutoff neither starts nor ends the span.
        /// </summary>
        private void AnalysisUpdate()
        {
            TREAD F = null;
            TREAD L = null;
            TREAD M = null;

            // InfoUpdate writes this box unformatted; because AnalysisUpdate runs after it, this
            // two-decimal form is the text that stays shown.
            if (tbCutoffF0.Text != Process.Cutoff.ToString("##0.00")) tbCutoffF0.Text = Process.Cutoff.ToString("##0.00");
            // F0Helper turns a value into the text used under the MM:SS labels; the target is
            // shown the same way as the final F0.
            F0Helper F0H = new F0Helper(Process.Target);
            if (tbTargetF0MM.Text != F0H.ToString()) tbTargetF0MM.Text = F0H.ToString();
            string S = "";
            // A NaN nominal temperature means none is set and leaves the box empty.
            if (!double.IsNaN(Process.NominalTemperature)) S = Process.NominalTemperature.ToString("#0.00");
            if (tbAnalysisNominalTemperature.Text != S) tbAnalysisNominalTemperature.Text = S;
            if (tbMinimumTemperature.Text != Process.Minimum.ToString("##0.00")) tbMinimumTemperature.Text = Process.Minimum.ToString("##0.00");

            // First stays true until a reading above the cutoff is found; after that, each reading
            // updates the maximum and is checked for the drop below the cutoff.
            bool First = true;
            for (int i = 0; i < Process.Temperatures.Count; i++)
            {
                if (First)
                {
                    if (Process.Temperatures[i].Temperature > Process.Cutoff)
                    {
                        First = false;
                        F = Process.Temperatures[i];
                        M = Process.Temperatures[i];
                    }
                }
                else
                {
                    // The maximum is checked before the drop test, but the first reading below the
                    // cutoff can never exceed M, since M is above the cutoff.
                    if (Process.Temperatures[i].Temperature > M.Temperature) M = Process.Temperatures[i];
                    if (Process.Temperatures[i].Temperature < Process.Cutoff && i > 0)
                    {
                        // L is the reading just before the drop, i.e. the last one still at or
                        // above the cutoff; the scan stops at the first drop, so later peaks are
                        // not considered.
                        L = Process.Temperatures[i - 1];
                        break;
                    }
                }
            }
            // Results appear only when the run both crossed above the cutoff and came back down; a
            // run still above the cutoff, or one that never reached it, shows all four boxes
            // empty.
            if (F != null && L != null)
            {
                if (tbFIn.Text != F.ToString()) tbFIn.Text = F.ToString();
                if (tbLIn.Text != L.ToString()) tbLIn.Text = L.ToString();
                // The span is formatted as hours:minutes:seconds with no day part, e.g. 1 h 5 min
                // 30 s shows as 01:05:30.
                if (tbFLSpan.Text != (L.When - F.When).ToString("hh\\:mm\\:ss")) tbFLSpan.Text = (L.When - F.When).ToString("hh\\:mm\\:ss");
                if (tbMaximumTemperature.Text != M.ToString()) tbMaximumTemperature.Text = M.ToString();
            }
            else
            {
                tbFIn.Text = "";
                tbLIn.Text = "";
                tbFLSpan.Text = "";
                tbMaximumTemperature.Text = "";
            }
            // Total F0 mirrors the Final F0 box on the Data tab rather than computing its own
            // value.
            if (tbRF0MM.Text != tbFinalF0.Text)
                tbRF0MM.Text = tbFinalF0.Text;

        }
        /// <summary>
        /// Returns the full paths in CertificateDirectory whose upper-cased path contains
        /// "-&lt;serial&gt;.CAL.XML". For serial 1234, "X-1234.cal.xml" matches. Any exception,
        /// such as an empty or missing folder, yields an empty list.
        /// </summary>
        private List<string> GetCertificates()
        {
            List<string> Result = new List<string>();
            try
            {
                string SerialNumber = ("-" + tbDSerialNumber.Text + ".CAL.xml").ToUpper();

                string[] files = System.IO.Directory.GetFiles(CertificateDirectory);

                for (int n = 0; n < files.Length; n++)
                {
                    string S = files[n];
                    if (S.ToUpper().Contains(SerialNumber))
                        Result.Add(S);
                }
            }
            catch (Exception)
            {
            }
            return Result;
        }
        /// <summary>
        /// Copies the run's state into the statistics and info boxes. Every assignment is guarded
        /// by a comparison, so repeated calls from AddData2Graph leave unchanged boxes alone. It
        /// also stores raw numbers in Tag for the export to use.
        /// </summary>
        private void InfoUpdate()
        {
            // The pressure grid is shown only while pressure readings exist.
            if (Process.Pressures.Count > 0)
            {
                if (!dgvDataPressure.Visible)
                    dgvDataPressure.Visible = true;
            }
            else
            {
                if (dgvDataPressure.Visible)
                    dgvDataPressure.Visible = false;
            }

            string S;

            S = "";
            // DateTime.MinValue marks a start or stop time that has not been set, and is shown as
            // an empty box.
            if (Process.Started != DateTime.MinValue)
                S = Process.Started.ToString();
            if (tbStarted.Text != S)
                tbStarted.Text = S;
            S = "";
            if (Process.Stopped != DateTime.MinValue)
                S = Process.Stopped.ToString();
            if (tbStop.Text != S)
                tbStop.Text = S;

            if (tbRate.Text != Process.Rate.ToString())
                tbRate.Text = Process.Rate.ToString();

            S = "";
            TimeSpan Length = new TimeSpan(); ;
            // A run with no stop time is measured up to now, so the length grows on each call;
            // e.g. 1 day 2 h 3 min 4 s shows as 01.02:03:04.
            if (Process.Started != DateTime.MinValue)
            {
                if (Process.Stopped != DateTime.MinValue)
                    Length = Process.Stopped - Process.Started;
                else
                    Length = DateTime.Now - Process.Started;
                S = Length.ToString("dd\\.hh\\:mm\\:ss");
            }
            if (tbLength.Text != S)
            {
                tbLength.Text = S;
                // The TimeSpan is kept in Tag for the export. Tag is set only when the text
                // changes, so with no start time the text stays empty and Tag stays null, and the
                // export leaves the cell blank.
                tbLength.Tag = Length;
            }

            string MaximumString = "";
            string MinimumString = "";
            string CountString = "";

            // NaN stands for "no readings" and is stored in Tag that way; the export checks for it
            // and skips the cell.
            double Maximum = double.NaN;
            double Minimum = double.NaN;

            if (Process.Temperatures.Count > 0)
            {
                // Seeding from the first reading instead of a sentinel keeps the result correct
                // for any temperature range.
                Maximum = Process.Temperatures[0].Temperature;
                Minimum = Process.Temperatures[0].Temperature;

                foreach (TREAD T in Process.Temperatures)
                {
                    if (T.Temperature > Maximum) Maximum = T.Temperature;
                    if (T.Temperature < Minimum) Minimum = T.Temperature;
                }
                MaximumString = Maximum.ToString("##0.00");
                MinimumString = Minimum.ToString("##0.00");
                CountString = Process.Temperatures.Count.ToString();

                // The final F0 is the run's current F0 value, coloured salmon while below the
                // target and green once it reaches it.
                F0Helper FH = new F0Helper(Process.F0);
                if (tbFinalF0.Text != FH.ToString()) tbFinalF0.Text = FH.ToString();

                Color C = Color.FromKnownColor(KnownColor.Control);
                if (Process.F0 < Process.Target)
                    C = Color.LightSalmon;
                else
                    C = Color.LightGreen;

                if (tbFinalF0.BackColor != C)
                    tbFinalF0.BackColor = C;
            }
            if (tbTMax.Text != MaximumString)
            {
                tbTMax.Text = MaximumString;
                tbTMax.Tag = Maximum;
            }
            if (tbTMin.Text != MinimumString)
            {
                tbTMin.Text = MinimumString;
                tbTMin.Tag = Minimum;
            }
            if (tbTCount.Text != CountString)
                tbTCount.Text = CountString;

            // The strings are reset so the pressure boxes clear when there are no pressure
            // readings.
            CountString = "";
            MaximumString = "";
            MinimumString = "";

            double MaximumP = double.NaN;
            double MinimumP = double.NaN;

            if (Process.Pressures.Count > 0)
            {
                MaximumP = Process.Pressures[0].pressure;
                MinimumP = Process.Pressures[0].pressure;

                foreach (PREAD p in Process.Pressures)
                {
                    if (p.pressure > MaximumP) MaximumP = p.pressure;
                    if (p.pressure < MinimumP) MinimumP = p.pressure;
                }
                // Pressure statistics use three decimals, one more than the pressure grid shows.
                MaximumString = MaximumP.ToString("##0.000");
                MinimumString = MinimumP.ToString("##0.000");
                CountString = Process.Pressures.Count.ToString();
            }
            if (tbPMax.Text != MaximumString)
            {
                tbPMax.Text = MaximumString;
                tbPMax.Tag = MaximumP;
            }
            if (tbPMin.Text != MinimumString)
            {
                tbPMin.Text = MinimumString;
                tbPMin.Tag = MinimumP;
            }
            if (tbPCount.Text != CountString)
                tbPCount.Text = CountString;
            if (tbN.Text != Process.N.ToString("##0.00"))
                tbN.Text = Process.N.ToString("##0.00");

            if (tbZ.Text != Process.Z.ToString("##0.00"))
                tbZ.Text = Process.Z.ToString("##0.00");

            // Unformatted cutoff; AnalysisUpdate replaces it with the two-decimal form straight
            // after.
            if (tbCutoffF0.Text != Process.Cutoff.ToString())
                tbCutoffF0.Text = Process.Cutoff.ToString();

            if (tbDescription.Text != Process.Name)
                tbDescription.Text = Process.Name;

            if (tbOperator.Text != Process.Operator)
                tbOperator.Text = Process.Operator;

            // Nominal temperature in default formatting, empty when NaN; the Analysis tab shows
            // the same value with two decimals.
            string N = "";
            if (!double.IsNaN(Process.NominalTemperature))
                N = Process.NominalTemperature.ToString();
            if (tbNominalTemperature.Text != N)
                tbNominalTemperature.Text = N;

            if (tbValidationProgram.Text != Process.ValidationProgram)
                tbValidationProgram.Text = Process.ValidationProgram;

            if (tbReportNumber.Text != Process.ReportNumber)
                tbReportNumber.Text = Process.ReportNumber;

            if (tbProductCode.Text != Process.ProductCode)
                tbProductCode.Text = Process.ProductCode;

            if (tbBatchNumber.Text != Process.BatchNumber)
                tbBatchNumber.Text = Process.BatchNumber;

            if (tbNote.Text != Process.Notes)
                tbNote.Text = Process.Notes;

            if (tbDRadioNode.Text != Process.SenderRadioNode.ToString())
                tbDRadioNode.Text = Process.SenderRadioNode.ToString();

            if (tbDExpiry.Text != Process.SenderExpiry.ToShortDateString())
                tbDExpiry.Text = Process.SenderExpiry.ToShortDateString();

            // The certificate folder is scanned only when the serial text changes, i.e. on first
            // fill or when the run's sensor changes, not on every refresh.
            if (tbDSerialNumber.Text != Process.SenderSerial.ToString())
            {
                tbDSerialNumber.Text = Process.SenderSerial.ToString();
                bCertificate.Enabled = (GetCertificates().Count > 0);
            }

        }

        /// <summary>
        /// Appends new readings to the chart and grids, then refreshes all boxes. Callers can
        /// invoke it repeatedly as the run grows. Only readings at or after
        /// LastDataTemperatureCount are added, so each reading is plotted once.
        /// </summary>
        public void AddData2Graph()
        {
            // When nothing has been plotted yet and readings now exist, every series is emptied
            // first, so the plot starts from a blank chart.
            if (LastDataTemperatureCount == 0 && Process.Temperatures.Count > 0)
            {
                foreach (Series s in chart1.Series)
                {
                    s.Points.Clear();
                }
            }
            if (Process.Temperatures.Count > LastDataTemperatureCount)
            {
                chart1.SuspendLayout();
                // The current axis limits are the starting point, or the readings while a limit
                // is still automatic. They only widen to take in new extremes and never shrink
                // back.
                double MaximumT = chart1.ChartAreas[0].AxisY.Maximum;
                double MinimumT = chart1.ChartAreas[0].AxisY.Minimum;
                double MaximumF = chart1.ChartAreas[1].AxisY.Maximum;

                for (int p = LastDataTemperatureCount; p < Process.Temperatures.Count; p++)
                {
                    // X values are OLE Automation dates, matching the Time value type the designer
                    // sets on both series.
                    chart1.Series[0].Points.AddXY(Process.Temperatures[p].When.ToOADate(), Process.Temperatures[p].Temperature);
                    if (double.IsNaN(MaximumT) || Process.Temperatures[p].Temperature > MaximumT) MaximumT = Process.Temperatures[p].Temperature;
                    if (double.IsNaN(MinimumT) || Process.Temperatures[p].Temperature < MinimumT) MinimumT = Process.Temperatures[p].Temperature;

                    chart1.Series[1].Points.AddXY(Process.Temperatures[p].When.ToOADate(), Process.Temperatures[p].F0);
                    if (double.IsNaN(MaximumF) || Process.Temperatures[p].F0 > MaximumF) MaximumF = Process.Temperatures[p].F0;


                }
                // New extremes are widened by 10% of their value: a maximum of 121 becomes 133.1
                // and a minimum of 20 becomes 18. A limit that already covers the data is left as
                // it is.
                if (double.IsNaN(chart1.ChartAreas[0].AxisY.Maximum) || chart1.ChartAreas[0].AxisY.Maximum < MaximumT)
                    chart1.ChartAreas[0].AxisY.Maximum = MaximumT + (MaximumT / 10);

                if (double.IsNaN(chart1.ChartAreas[0].AxisY.Minimum) || chart1.ChartAreas[0].AxisY.Minimum > MinimumT)
                    chart1.ChartAreas[0].AxisY.Minimum = MinimumT - (MinimumT / 10);

                if (double.IsNaN(chart1.ChartAreas[1].AxisY.Maximum) || chart1.ChartAreas[1].AxisY.Maximum < MaximumF)
                    chart1.ChartAreas[1].AxisY.Maximum = MaximumF + (MaximumF / 10);

                chart1.ResumeLayout();



                // Tells the temperature grid that the bound list has changed, so the new readings
                // appear as rows; the counter then records how far the grid and chart have got.
                TBS.ResetBindings(false);
                LastDataTemperatureCount = Process.Temperatures.Count;
            }
            // Pressures are not plotted; only the grid is refreshed when new pressure readings
            // arrive.
            if (Process.Pressures.Count > LastDataPressureCount)
            {
                PBS.ResetBindings(false);
                LastDataPressureCount = Process.Pressures.Count;
            }
            // InfoUpdate before AnalysisUpdate, for the same reason as in Data_Load.
            InfoUpdate();
            AnalysisUpdate();
        }

        /// <summary>
        /// Formats temperature-grid cells by column name: times as HH:mm:ss, temperatures with two
        /// decimals, F0 through F0Helper. The casts assume the column types are DateTime and
        /// double.
        /// </summary>
        private void dgvData_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (dgvDataTemperature.Columns[e.ColumnIndex].Name == "When")
            {
                e.Value = ((DateTime)e.Value).ToString("HH:mm:ss");
                e.FormattingApplied = true;
            }

            if (dgvDataTemperature.Columns[e.ColumnIndex].Name == "Temperature")
            {
                e.Value = ((double)e.Value).ToString("##0.00");
                e.FormattingApplied = true;
            }
            if (dgvDataTemperature.Columns[e.ColumnIndex].Name == "F0")
            {
                F0Helper FH = new F0Helper((double)e.Value);
                e.Value = FH.ToString();
                // In PRO mode, F0 cells above the target turn light green, and cells within
                // PreTarget of it turn light yellow. With Target 15 and PreTarget 3: 16 is green,
                // 13 is yellow (13 + 3 = 16 > 15), and 12 is uncoloured (12 + 3 = 15 is not above
                // 15).
                if (ProgramMode == SECURITY.Security.PROGRAMMODE.PRO)
                {
                    if (FH.F0 > Process.Target)
                    {
                        e.CellStyle.BackColor = Color.LightGreen;
                    }
                    else
                    {
                        if (FH.F0 + Process.PreTarget > Process.Target)
                            e.CellStyle.BackColor = Color.LightYellow;
                    }
                }
                e.FormattingApplied = true;
            }
        }

        /// <summary>
        /// Pressure-grid counterpart: times as HH:mm:ss and pressures with two decimals.
        /// </summary>
        private void dgvDataPressure_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (dgvDataPressure.Columns[e.ColumnIndex].Name == "When")
            {
                e.Value = ((DateTime)e.Value).ToString("HH:mm:ss");
                e.FormattingApplied = true;
            }

            if (dgvDataPressure.Columns[e.ColumnIndex].Name == "Pressure")
            {
                e.Value = ((double)e.Value).ToString("##0.00");
                e.FormattingApplied = true;
            }
        }

        /// <summary>
        /// Writes the run to an .XLS workbook through FlexCel. The header block reads its labels
        /// from the form's labels and its values from the text boxes or their Tags. A side-by-side
        /// table of temperature and pressure readings follows, and a success message appears only
        /// if saving succeeds.
        /// </summary>
        private void bExport_Click(object sender, EventArgs e)
        {
            SaveFileDialog SFD = new SaveFileDialog();
            SFD.AddExtension = true;
            SFD.CheckPathExists = true;
            SFD.DefaultExt = "XLS";
            // The default name joins unit, process name and start time as yyyyMMddhhmmss, where hh
            // is the 12-hour clock hour.
            SFD.FileName = Unit + "-" + Process.Name + "-" + Process.Started.ToString("yyyyMMddhhmmss") + ".XLS";
            SFD.Filter = "EXCEL FILE *.XLS|*.XLS";
            SFD.FilterIndex = 1;
            SFD.InitialDirectory = Process.ExportPath;
            SFD.OverwritePrompt = true;
            SFD.RestoreDirectory = true;
            // Cancelling the dialog returns before any workbook is built.
            if (SFD.ShowDialog() != DialogResult.OK) return;


            try
            {
                this.Cursor = Cursors.WaitCursor;
                ExcelFile xls = new FlexCel.XlsAdapter.XlsFile(true);
                xls.NewFile(1);

                // AddFormat returns an index used as the last argument of SetCellValue. The date
                // format follows the current culture's short date plus short time, and the number
                // format only changes alignment.
                TFlxFormat Format = xls.GetDefaultFormat;
                Format.Format = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern + " " + System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern;
                Format.HAlignment = FlexCel.Core.THFlxAlignment.left;
                int DateTimeFormat = xls.AddFormat(Format);

                Format = xls.GetDefaultFormat;
                Format.HAlignment = FlexCel.Core.THFlxAlignment.left;
                int DoubleFormat = xls.AddFormat(Format);

                // Columns 1–3 (temperature table) and 5–6 (pressure table) are doubled in width;
                // column 4 stays as the gap between the two tables.
                xls.SetColWidth(1, xls.GetColWidth(1) * 2);
                xls.SetColWidth(2, xls.GetColWidth(2) * 2);
                xls.SetColWidth(3, xls.GetColWidth(3) * 2);
                xls.SetColWidth(5, xls.GetColWidth(1) * 2);
                xls.SetColWidth(6, xls.GetColWidth(2) * 2);

                // Header rows pair a label in column 1 with its value in column 2. The Row++
                // inside the value call moves to the next row.
                int Row = 1;
                xls.SetCellValue(Row, 1, "Autoclave"); xls.SetCellValue(Row++, 2, Unit);
                xls.SetCellValue(Row, 1, lDSerialNumber.Text); xls.SetCellValue(Row++, 2, tbDSerialNumber.Text);
                xls.SetCellValue(Row, 1, lDExpiry.Text); xls.SetCellValue(Row++, 2, tbDExpiry.Text);

                xls.SetCellValue(Row, 1, lStarted.Text); xls.SetCellValue(Row++, 2, Process.Started, DateTimeFormat);
                xls.SetCellValue(Row, 1, lStop.Text); xls.SetCellValue(Row++, 2, Process.Stopped, DateTimeFormat);
                // When a value is missing, the else Row++ still advances, so each label keeps its
                // own row with an empty value cell.
                xls.SetCellValue(Row, 1, lLength.Text); if (tbLength.Tag != null) xls.SetCellValue(Row++, 2, (TimeSpan)tbLength.Tag, DateTimeFormat); else Row++;

                // Pressure min/max rows are written only when pressures exist, which shifts the
                // rows below up by two.
                if (Process.Pressures.Count > 0)
                {
                    xls.SetCellValue(Row, 1, lPMin.Text); if (tbPMin.Tag != null && !double.IsNaN((double)tbPMin.Tag)) xls.SetCellValue(Row++, 2, (double)tbPMin.Tag, DoubleFormat); else Row++;
                    xls.SetCellValue(Row, 1, lPMax.Text); if (tbPMax.Tag != null && !double.IsNaN((double)tbPMax.Tag)) xls.SetCellValue(Row++, 2, (double)tbPMax.Tag, DoubleFormat); else Row++;
                }
                xls.SetCellValue(Row, 1, lTMin.Text); if (tbTMin.Tag != null && !double.IsNaN((double)tbTMin.Tag)) xls.SetCellValue(Row++, 2, (double)tbTMin.Tag, DoubleFormat); else Row++;
                xls.SetCellValue(Row, 1, lNominalTemperature.Text); if (!double.IsNaN(Process.NominalTemperature)) xls.SetCellValue(Row++, 2, Process.NominalTemperature, DoubleFormat); else Row++;
                xls.SetCellValue(Row, 1, lTMax.Text); if (tbTMax.Tag != null && !double.IsNaN((double)tbTMax.Tag)) xls.SetCellValue(Row++, 2, (double)tbTMax.Tag, DoubleFormat); else Row++;

                xls.SetCellValue(Row, 1, lZ.Text); xls.SetCellValue(Row++, 2, Process.Z, DoubleFormat);
                xls.SetCellValue(Row, 1, lN.Text); xls.SetCellValue(Row++, 2, Process.N, DoubleFormat);
                xls.SetCellValue(Row, 1, lCutoffF0.Text); xls.SetCellValue(Row++, 2, Process.Cutoff, DoubleFormat);
                xls.SetCellValue(Row, 1, lTargetF0.Text); xls.SetCellValue(Row++, 2, tbTargetF0MM.Text);
                xls.SetCellValue(Row, 1, lFinalF0.Text); xls.SetCellValue(Row++, 2, tbFinalF0.Text);
                Row++;
                xls.SetCellValue(Row, 1, lName.Text); xls.SetCellValue(Row++, 2, tbDescription.Text);
                xls.SetCellValue(Row, 1, lOperator.Text); xls.SetCellValue(Row++, 2, tbOperator.Text);
                xls.SetCellValue(Row, 1, lBatchNumber.Text); xls.SetCellValue(Row++, 2, tbBatchNumber.Text);
                xls.SetCellValue(Row, 1, lValidationProgram.Text); xls.SetCellValue(Row++, 2, tbValidationProgram.Text);
                xls.SetCellValue(Row, 1, lReportNumber.Text); xls.SetCellValue(Row++, 2, tbReportNumber.Text);
                xls.SetCellValue(Row, 1, lProductCode.Text); xls.SetCellValue(Row++, 2, tbProductCode.Text);
                xls.SetCellValue(Row, 1, lNote.Text); xls.SetCellValue(Row++, 2, Process.Notes);
                Row++;

                // Table headers are taken by position from the grids' columns: temperature in
                // columns 1–3, column 4 skipped, pressure in 5–6.
                int Col = 1;
                xls.SetCellValue(Row, Col++, dgvDataTemperature.Columns[0].HeaderText);
                xls.SetCellValue(Row, Col++, dgvDataTemperature.Columns[1].HeaderText);
                xls.SetCellValue(Row, Col++, dgvDataTemperature.Columns[2].HeaderText);
                Col++;
                if (Process.Pressures.Count > 0)
                {
                    xls.SetCellValue(Row, Col++, dgvDataPressure.Columns[0].HeaderText);
                    xls.SetCellValue(Row, Col++, dgvDataPressure.Columns[1].HeaderText);
                }
                Row++;

                // The table has as many rows as the longer list; e.g. 300 temperatures and 120
                // pressures give 300 rows, with the pressure cells left blank after row 120.
                int Total = Math.Max(Process.Temperatures.Count, Process.Pressures.Count);
                for (int i = 0; i < Total; i++)
                {
                    Col = 1;
                    if (i < Process.Temperatures.Count)
                    {
                        xls.SetCellValue(Row, Col++, Process.Temperatures[i].When, DateTimeFormat);
                        xls.SetCellValue(Row, Col++, Process.Temperatures[i].Temperature, DoubleFormat);
                        xls.SetCellValue(Row, Col++, Process.Temperatures[i].F0, DoubleFormat);
                    }
                    else
                    {
                        // Skipping three columns keeps pressure values in columns 5–6 even after
                        // the temperature readings run out.
                        Col += 3;
                    }
                    Col++;
                    if (i < Process.Pressures.Count)
                    {
                        xls.SetCellValue(Row, Col++, Process.Pressures[i].when, DateTimeFormat);
                        xls.SetCellValue(Row, Col++, Process.Pressures[i].pressure, DoubleFormat);
                    }
                    Row++;
                }

                xls.Save(SFD.FileName);
            }
            catch (Exception ex)
            {
                // On failure the error is shown and the method returns, so no success message
                // appears; the finally block still restores the cursor.
                MessageBox.Show(ex.Message, "Exception", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
            MessageBox.Show("Saved To:" + SFD.FileName, "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);

        }

        /// <summary>
        /// Closing is cancelled and the form only hidden, so the same instance, with its counters
        /// and bindings, can be shown again and keep receiving AddData2Graph calls.
        /// </summary>
        private void Data_FormClosing(object sender, FormClosingEventArgs e)
        {
            e.Cancel = true;
            Hide();
        }

        /// <summary>
        /// Opens the sensor's calibration certificate. With several matches, it picks the file
        /// whose first 14 file-name characters compare greatest as strings; with one match, it
        /// picks that file. The chosen path is then started as a process.
        /// </summary>
        private void bCertificate_Click(object sender, EventArgs e)
        {
            List<string> Certificates = GetCertificates();
            if (Certificates.Count == 0) return;
            string Certificate = "";

            if (Certificates.Count != 1)
            {
                string S0 = "";
                foreach (string s in Certificates)
                {
                    string S1 = Path.GetFileName(s).Substring(0, 14);
                    if (S1.CompareTo(S0) > 0)
                    {
                        Certificate = s;
                        S0 = S1;
                    }
                }
            }
            else
            {
                Certificate = Certificates[0];
            }

            // The file may have been removed since the scan, so it is checked again before
            // starting.
            if (!File.Exists(Certificate)) return;

            System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo(Certificate);
            System.Diagnostics.Process.Start(psi);
        }

        /// <summary>
        /// Prints the report straight to the default printer, since a new PrinterSettings selects
        /// it, without any dialog.
        /// </summary>
        public void PrintReport()
        {

            System.Drawing.Printing.PrintDocument PD = new System.Drawing.Printing.PrintDocument();
            PD.PrintPage += new PrintPageEventHandler(PD_PrintPage);
            PD.DocumentName = "Process Monitor - " + Process.Name;
            PD.PrinterSettings = new System.Drawing.Printing.PrinterSettings();
            PD.Print();

        }

        /// <summary>
        /// Interactive print: the chosen printer settings apply to the document, and the actual
        /// printing is started from the preview window.
        /// </summary>
        private void bPrint_Click(object sender, EventArgs e)
        {
            System.Drawing.Printing.PrintDocument PD = new System.Drawing.Printing.PrintDocument();
            PD.PrintPage += new PrintPageEventHandler(PD_PrintPage);
            PD.DocumentName = "Process Monitor - " + Process.Name;
            printDialog.Document = PD;
            if (printDialog.ShowDialog() != DialogResult.OK) return;
            printPreviewDialog.Document = PD;
            printPreviewDialog.ShowDialog();
        }
        /// <summary>
        /// Copy of the page's margin rectangle, the area all print layout is measured in.
        /// </summary>
        private Rectangle GetBounds(PrintPageEventArgs e)
        {
            return new Rectangle(e.MarginBounds.Left, e.MarginBounds.Top, e.MarginBounds.Width, e.MarginBounds.Height);
        }
        /// <summary>
        /// Draws the optional header.jpg from the current working directory, centred, with a spaced
        /// title line below it. It returns how far below the top margin the page content may start,
        /// or 0 when the image file is absent. Exceptions are swallowed, so a broken image still
        /// leaves a usable offset.
        /// </summary>
        private int Header(PrintPageEventArgs e)
        {
            // Fallback offset of one eighth of the margin height, used if loading the image fails.
            int Y = e.MarginBounds.Height / 8;
            string F = Directory.GetCurrentDirectory() + Path.DirectorySeparatorChar + "header.jpg";
            if (!File.Exists(F)) return 0;
            try
            {
                Graphics g = e.Graphics;
                Rectangle r = GetBounds(e);

                try
                {
                    Image im = Image.FromFile(F);
                    // Image width in inches is pixels over DPI, and page width is converted from
                    // hundredths of an inch with integer division. E.g. 576 px at 96 DPI is 6 in,
                    // and a 650-wide margin gives 6, so the offset D is 0 and the image starts at
                    // the left margin.
                    float W = im.Width / im.HorizontalResolution;
                    float PageWidth = r.Width / 100;
                    float D = (PageWidth - W) / 2;
                    g.DrawImage(im, new Point((int)(r.Left + D * 100), r.Top));
                    // Content starts below the image: its height in inches times 100 gives print
                    // units.
                    Y = (int)(100 * (im.Height / im.VerticalResolution));
                    im.Dispose();
                }
                catch (Exception) { }

                Font F1 = new Font("Arial", r.Height / 60, GraphicsUnit.Pixel);
                string S = "T H E R M A L   P R O D U C T   P R O C E S S";
                // Y advances by one text height before drawing, leaving a blank line between the
                // image and the title, and advances again afterwards.
                Y += (int)g.MeasureString(S, F1).Height;
                g.DrawString(S, F1, Brushes.Black, (float)(r.Left + (r.Width - g.MeasureString(S, F1).Width) / 2), (float)(r.Top + Y));
                Y += (int)g.MeasureString(S, F1).Height;

                F1.Dispose();
            }
            catch (Exception) { }
            return Y;
        }

        /// <summary>
        /// Draws a filled label/value cell inset by 5% on every side of r, with the title
        /// left-aligned and the value right-aligned on the same vertically centred line. E.g. r =
        /// 300×20 gives a 270×18 box offset by 15,1. It returns the box so callers can draw beneath
        /// it.
        /// </summary>
        private Rectangle PrintTitleValue(Graphics g, Rectangle r, Brush b, Font tf, Font vf, string t, string v)
        {
            Rectangle R = new Rectangle(r.X + r.Width / 20, r.Y + r.Height / 20, r.Width - r.Width / 10, r.Height - r.Height / 10);
            g.FillRectangle(b, R);
            
            RectangleF S = new RectangleF((float)R.X + R.Width / 80, (float)R.Y, (float)R.Width - R.Width / 40, (float)R.Height);
            StringFormat Drawformat = new StringFormat();
            Drawformat.Alignment = StringAlignment.Near;
            Drawformat.LineAlignment = StringAlignment.Center;
            g.DrawString(t, tf, Brushes.Black, S, Drawformat);
            Drawformat.Alignment = StringAlignment.Far;
            g.DrawString(v, vf, Brushes.Black, S, Drawformat);
            
            return R;
        }
        /// <summary>
        /// Same cell with the default beige fill.
        /// </summary>
        private Rectangle PrintTitleValue(Graphics g, Rectangle r, Font tf, Font vf, string t, string v)
        {
            return PrintTitleValue(g, r, Brushes.Beige, tf,vf,t,v);
        }

        /// <summary>
        /// Clones the chart through its serializer into a memory stream, so the on-screen chart is
        /// untouched, then removes titles and makes backgrounds transparent for paper. The caller
        /// owns and disposes the copy.
        /// </summary>
        private Chart CreatePrinterFriendlyChart(Chart originalChart)
        {
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            originalChart.Serializer.Content = SerializationContents.All;
            originalChart.Serializer.Save(ms);
            Chart PrinterFriendlyChart = new Chart();
            ms.Seek(0, System.IO.SeekOrigin.Begin);
            PrinterFriendlyChart.Serializer.Load(ms);
            ms.Close();
            PrinterFriendlyChart.Titles.Clear();
            PrinterFriendlyChart.BorderSkin.PageColor = Color.Transparent;
            PrinterFriendlyChart.BackColor = Color.Transparent;
            
            return PrinterFriendlyChart;
        }
        /// <summary>
        /// Lays out the single printed page below the header offset Y. It prints rows of three
        /// cells each a third of the width, spaced 1.5 text heights apart, then the PRO-only info
        /// section. The chart fills what is left, with room kept for the footer.
        /// </summary>
        private void FirstPage(PrintPageEventArgs e, int Y)
        {
            Graphics g = e.Graphics;
            Rectangle r = GetBounds(e);

            // Fonts scale with the page: the pixel size is 1/80 of the margin height.
            Font StaticTitlesFont = new Font("Arial", r.Height / 80, FontStyle.Bold, GraphicsUnit.Pixel);
            Font StaticValuesFont = new Font("Arial", r.Height / 80, GraphicsUnit.Pixel);

           

            String T = "Data";
            g.DrawString(T, StaticTitlesFont, Brushes.Black, r.Left, r.Top + Y);
            Y += (int)g.MeasureString(T, StaticTitlesFont).Height;
            g.DrawLine(Pens.DarkGray, r.Left, r.Top + Y, r.Left + r.Width, r.Top + Y);

            int H = (int)g.MeasureString(T, StaticTitlesFont).Height;
            Y += H;
            PrintTitleValue(g, new Rectangle(r.Left, r.Top + Y, r.Width / 3, H), StaticTitlesFont, StaticValuesFont, "Autoclave", Unit);
            PrintTitleValue(g, new Rectangle(r.Left + r.Width / 3, r.Top + Y, r.Width / 3, H), StaticTitlesFont, StaticValuesFont, lDSerialNumber.Text, tbDSerialNumber.Text);
            // The calibration-expiry cell is printed in salmon when the sensor's calibration
            // expired before the run started.
            if (Process.SenderExpiry < Process.Started)
                PrintTitleValue(g, new Rectangle(r.Left + 2 * r.Width / 3, r.Top + Y, r.Width / 3, H), Brushes.LightSalmon, StaticTitlesFont, StaticValuesFont, lDExpiry.Text, tbDExpiry.Text);
            else
                PrintTitleValue(g, new Rectangle(r.Left + 2 * r.Width / 3, r.Top + Y, r.Width / 3, H), StaticTitlesFont, StaticValuesFont, lDExpiry.Text, tbDExpiry.Text);

            Y += H + H / 2;
            PrintTitleValue(g, new Rectangle(r.Left, r.Top + Y, r.Width / 3, H), StaticTitlesFont, StaticValuesFont, lStarted.Text, tbStarted.Text);
            PrintTitleValue(g, new Rectangle(r.Left + r.Width / 3, r.Top + Y, r.Width / 3, H), StaticTitlesFont, StaticValuesFont, lStop.Text, tbStop.Text);
            PrintTitleValue(g, new Rectangle(r.Left + 2 * r.Width / 3, r.Top + Y, r.Width / 3, H), StaticTitlesFont, StaticValuesFont, lLength.Text, tbLength.Text);

            Y += H + H / 2;
            PrintTitleValue(g, new Rectangle(r.Left, r.Top + Y, r.Width / 3, H), StaticTitlesFont, StaticValuesFont, lTMin.Text, tbTMin.Text);
            // In PRO mode the middle cell shows the nominal temperature from the Info tab under
            // the Analysis tab's label.
            if (ProgramMode == SECURITY.Security.PROGRAMMODE.PRO)
                PrintTitleValue(g, new Rectangle(r.Left + r.Width / 3, r.Top + Y, r.Width / 3, H), StaticTitlesFont, StaticValuesFont, lAnalysisNominalTemperature.Text, tbNominalTemperature.Text);
            PrintTitleValue(g, new Rectangle(r.Left + 2 * r.Width / 3, r.Top + Y, r.Width / 3, H), StaticTitlesFont, StaticValuesFont, lTMax.Text, tbTMax.Text);

            Y += H + H / 2;

            // The pressure row, holding min and max with the middle cell empty, is printed only
            // when pressure readings exist.
            if (Process.Pressures.Count > 0)
            {
                PrintTitleValue(g, new Rectangle(r.Left, r.Top + Y, r.Width / 3, H), StaticTitlesFont, StaticValuesFont, lPMin.Text, tbPMin.Text);
                PrintTitleValue(g, new Rectangle(r.Left + 2 * r.Width / 3, r.Top + Y, r.Width / 3, H), StaticTitlesFont, StaticValuesFont, lPMax.Text, tbPMax.Text);
                Y += H + H / 2;
            }
            PrintTitleValue(g, new Rectangle(r.Left, r.Top + Y, r.Width / 3, H), StaticTitlesFont, StaticValuesFont, lZ.Text, tbZ.Text);
            PrintTitleValue(g, new Rectangle(r.Left + r.Width / 3, r.Top + Y, r.Width / 3, H), StaticTitlesFont, StaticValuesFont, lN.Text, tbN.Text);
            PrintTitleValue(g, new Rectangle(r.Left + 2 * r.Width / 3, r.Top + Y, r.Width / 3, H), StaticTitlesFont, StaticValuesFont, lCutoffF0.Text, tbCutoffF0.Text);

            Y += H + H / 2;
            PrintTitleValue(g, new Rectangle(r.Left, r.Top + Y, r.Width / 3, H), StaticTitlesFont, StaticValuesFont, lTargetF0.Text, tbTargetF0MM.Text);
            if (ProgramMode == SECURITY.Security.PROGRAMMODE.PRO)
            {
                // Final F0 is highlighted salmon below the target and green at or above it, the
                // same rule as on screen.
                if (Process.F0 < Process.Target)
                    PrintTitleValue(g, new Rectangle(r.Left + 2 * r.Width / 3, r.Top + Y, r.Width / 3, H), Brushes.LightSalmon, StaticTitlesFont, StaticValuesFont, lFinalF0.Text, tbFinalF0.Text);
                else
                    PrintTitleValue(g, new Rectangle(r.Left + 2 * r.Width / 3, r.Top + Y, r.Width / 3, H), Brushes.LightGreen, StaticTitlesFont, StaticValuesFont, lFinalF0.Text, tbFinalF0.Text);

                Y += H + H / 2;
                T = "Info";
                g.DrawString(T, StaticTitlesFont, Brushes.Black, r.Left, r.Top + Y);
                Y += (int)g.MeasureString(T, StaticTitlesFont).Height;
                g.DrawLine(Pens.DarkGray, r.Left, r.Top + Y, r.Left + r.Width, r.Top + Y);

                Y += H;
                PrintTitleValue(g, new Rectangle(r.Left, r.Top + Y, r.Width, H), StaticTitlesFont, StaticValuesFont, lName.Text, tbDescription.Text);
                Y += H + H / 2;
                PrintTitleValue(g, new Rectangle(r.Left, r.Top + Y, r.Width, H), StaticTitlesFont, StaticValuesFont, lBatchNumber.Text, tbBatchNumber.Text);
                Y += H + H / 2;
                PrintTitleValue(g, new Rectangle(r.Left, r.Top + Y, r.Width, H), StaticTitlesFont, StaticValuesFont, lValidationProgram.Text, tbValidationProgram.Text);
                Y += H + H / 2;
                PrintTitleValue(g, new Rectangle(r.Left, r.Top + Y, r.Width, H), StaticTitlesFont, StaticValuesFont, lReportNumber.Text, tbReportNumber.Text);
                Y += H + H / 2;
                PrintTitleValue(g, new Rectangle(r.Left, r.Top + Y, r.Width, H), StaticTitlesFont, StaticValuesFont, lProductCode.Text, tbProductCode.Text);
                Y += H + H / 2;
                // The Notes title cell is drawn with an empty value, and a box four lines tall
                // below it holds the note text, trimmed at word boundaries if it does not fit.
                Rectangle R = PrintTitleValue(g, new Rectangle(r.Left, r.Top + Y, r.Width, H), StaticTitlesFont, StaticValuesFont, lNote.Text, "");
                Rectangle R1 = new Rectangle(R.Left, R.Top + H, R.Width, H * 4);
                g.FillRectangle(Brushes.Beige, R1);
                RectangleF S = new RectangleF((float)R1.X + R1.Width / 80, (float)R1.Y, (float)R1.Width - R1.Width / 40, (float)R1.Height);
                StringFormat Drawformat = new StringFormat();
                Drawformat.Alignment = StringAlignment.Near;
                Drawformat.LineAlignment = StringAlignment.Near;
                Drawformat.Trimming = StringTrimming.Word;
                g.DrawString(tbNote.Text, StaticValuesFont, Brushes.Black, S, Drawformat);
            }

            // Skips past the notes area (five lines plus a half) before the chart; the same gap is
            // added in every edition.
            Y += 5 * H + H / 2;
            // The chart takes the remaining height minus three text lines, which leaves space for
            // the footer.
            Rectangle R2 = new Rectangle(r.Left, r.Top + Y, r.Width, r.Height - Y - 3 * H);
            Chart C = CreatePrinterFriendlyChart(chart1);
            C.Printing.PrintPaint(g, R2);
            C.Dispose();

            StaticValuesFont.Dispose();
            StaticTitlesFont.Dispose();
        }

        /// <summary>
        /// Prints "Printed on" with the current time at the bottom left. In PRO mode it adds an
        /// operator cell on the right half, one line above the bottom, with the operator's name in
        /// parentheses right-aligned beneath it.
        /// </summary>
        private void Footer(PrintPageEventArgs e)
        {
            Graphics g = e.Graphics;
            Rectangle r = GetBounds(e);

            // Footer font is 1/100 of the larger page dimension, so it stays small in portrait and
            // landscape alike.
            Font smallfont = new Font("Arial", Math.Max(r.Height, r.Width)/100, GraphicsUnit.Pixel);
            String Printed = "Printed on: " + DateTime.Now.ToString();
            int sh = (int)g.MeasureString(Printed, smallfont).Height;
            int h = sh;
            Rectangle sr = new Rectangle(r.Left, r.Bottom - h, r.Width * 2 / 10, h);
            StringFormat sformat = new StringFormat();
            sformat.Alignment = StringAlignment.Near;
            sformat.LineAlignment = StringAlignment.Near;
            g.DrawString(Printed, smallfont, Brushes.Black, sr, sformat);
            if (ProgramMode == SECURITY.Security.PROGRAMMODE.PRO)
            {
                PrintTitleValue(g, new Rectangle(r.Left + r.Width / 2, r.Bottom - h - h, r.Width / 2, h), smallfont, smallfont, lOperator.Text, "");
                if (Process.Operator.Length > 0)
                {
                    Printed = "( " + Process.Operator + " )";
                    int sw = (int)g.MeasureString(Printed, smallfont).Width;
                    // The right inset of r.Width/20 lines the name up with the operator cell's 5%
                    // inset.
                    g.DrawString(Printed, smallfont, Brushes.Black, r.Left + r.Width - sw - r.Width / 20, r.Bottom - h);
                }
            }
            smallfont.Dispose();
        }

        /// <summary>
        /// Prints exactly one page, since HasMorePages is never set: the header offset feeds the
        /// body, then the footer is drawn. Any exception ends the page silently, and the cursor is
        /// reset afterwards.
        /// </summary>
        void PD_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;
            try
            {
                FirstPage(e, Header(e));
                Footer(e);

            }
            catch (Exception) { }
            this.Cursor = Cursors.Default;
        }
    }
}
