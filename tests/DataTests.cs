/*
 * Builds one finished sample process and checks what the Data window does with it: the chart, the
 * two grids, the statistics and info boxes, the export to an .xls file, printing, and the
 * certificate button. Sample fills a PROCESS with six temperatures and two pressures and points
 * its ExportPath at a fresh empty folder. Show opens a Data window on it in the PRO mode. Each
 * test then reads controls through UI.Get, or answers the window's dialogs with UI.WhenShown
 * handlers registered before the click that opens them. Every test disposes its window before it
 * ends.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using ProcessControlUnit;
using Xunit;

namespace Tests
{
    public class DataTests
    {
        static PROCESS Sample()
        {
            PROCESS p = new PROCESS { Name = "Retort 1", ReportNumber = "R9", ValidationProgram = "VP", Operator = "Ann", Target = 1 };
            p.Start();
            DateTime t0 = DateTime.Now.AddMinutes(-5);
            // Six readings, so the graph and the temperature grid should each hold six. The test
            // expects tbFIn to show the second reading (115) and tbLIn the fifth (118).
            float[] temperatures = { 90, 115, 121.11f, 122, 118, 100 };
            for (int i = 0; i < temperatures.Length; i++)
                p.AddTemperature(t0.AddMinutes(i), temperatures[i], 1212345678, new DateTime(2030, 6, 30), 4660);
            p.AddPressure(new PREAD(t0, 2.0));
            p.AddPressure(new PREAD(t0.AddMinutes(1), 2.4));
            // The folder is set before Stop and is empty, so the export test can take the one file
            // in it with Single().
            p.ExportPath = Folder();
            p.Stop();
            return p;
        }

        static string Folder()
        {
            // A GUID in the name gives each call its own folder, so no test sees another test's
            // export or certificates.
            string folder = Path.Combine(Path.GetTempPath(), "data-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        static Data Show(PROCESS p, string certificates)
        {
            Data data = new Data("Unit A", p, certificates, SECURITY.Security.PROGRAMMODE.PRO);
            data.Show();
            data.AddData2Graph();
            UI.Pump(300);
            return data;
        }

        [Fact]
        public void DataWindowShowsGraphGridsStatisticsAnalysisAndInfo()
        {
            PROCESS p = Sample();
            Data data = Show(p, Folder());
            Assert.Equal("Unit A- Retort 1", data.Text);
            Assert.Equal(6, UI.Get<Chart>(data, "chart1").Series["Temperatures"].Points.Count);
            // The axis takes in the readings present when the window opens.
            Assert.True(UI.Get<Chart>(data, "chart1").ChartAreas[0].AxisY.Maximum >= 122);
            Assert.Equal(6, UI.Get<DataGridView>(data, "dgvDataTemperature").Rows.Count);
            Assert.Equal(2, UI.Get<DataGridView>(data, "dgvDataPressure").Rows.Count);
            Assert.Equal(new F0Helper(p.F0).ToString(), UI.Get<TextBox>(data, "tbFinalF0").Text);
            Assert.Equal(p.Temperatures[1].ToString(), UI.Get<TextBox>(data, "tbFIn").Text);
            Assert.Equal(p.Temperatures[4].ToString(), UI.Get<TextBox>(data, "tbLIn").Text);
            Assert.Equal("R9", UI.Get<TextBox>(data, "tbReportNumber").Text);
            Assert.Equal("4660", UI.Get<TextBox>(data, "tbDRadioNode").Text);
            data.Dispose();
        }

        [Fact]
        public void ExportWritesSummaryAndReadingsSideBySide()
        {
            PROCESS p = Sample();
            Data data = Show(p, Folder());
            // The handler is registered before bExport_Click runs, so it is in place when the
            // export dialog opens during the click.
            UI.WhenShown("DialogForm", f =>
            {
                UI.AnswerYes();
                f.AcceptButton.PerformClick();
            });
            UI.Call(data, "bExport_Click");
            string file = Directory.GetFiles(p.ExportPath).Single();
            NPOI.SS.UserModel.ISheet sheet;
            using (FileStream s = File.OpenRead(file))
                sheet = new NPOI.HSSF.UserModel.HSSFWorkbook(s).GetSheetAt(0);
            Assert.Equal("Autoclave", sheet.GetRow(0).GetCell(0).StringCellValue);
            Assert.Equal("Unit A", sheet.GetRow(0).GetCell(1).StringCellValue);
            // The header row is found by searching rather than fixed, because the summary above it
            // can vary in length. The first reading (90) sits on header+1, so the fourth one (122)
            // lands on header+4. The second pressure (2.4) lands on header+2.
            int header = Enumerable.Range(0, sheet.LastRowNum + 1).First(r => sheet.GetRow(r) != null && sheet.GetRow(r).GetCell(0) != null && sheet.GetRow(r).GetCell(0).StringCellValue.StartsWith("Time"));
            Assert.Equal(122, sheet.GetRow(header + 4).GetCell(1).NumericCellValue, 2);
            Assert.Equal(2.4, sheet.GetRow(header + 2).GetCell(5).NumericCellValue, 2);
            // Six readings fill header+1 to header+6, so nothing may follow them.
            Assert.Equal(sheet.LastRowNum, header + 6);

            // Saved over the file while another program holds it: the failure is what is shown.
            string shown = null;
            // FileShare.None makes the export's overwrite fail while this handle is open.
            using (File.Open(file, FileMode.Open, FileAccess.Read, FileShare.None))
            {
                UI.WhenShown("DialogForm", f =>
                {
                    // Each handler registers the next one only once its own form shows. This
                    // expects the export dialog first, then a question about replacing the file
                    // (answered Yes), then a message whose title is captured.
                    UI.WhenShown("MessageBoxForm", replace =>
                    {
                        replace.DialogResult = DialogResult.Yes;
                        UI.WhenShown("MessageBoxForm", m =>
                        {
                            shown = m.Text;
                            m.DialogResult = DialogResult.OK;
                        });
                    });
                    f.AcceptButton.PerformClick();
                });
                UI.Call(data, "bExport_Click");
            }
            Assert.Equal("Exception", shown);
            data.Dispose();
        }

        /// <summary>
        /// The default printer is the PDF printer that .ci/run sets up; its files land in
        /// $HOME/PDF.
        /// </summary>
        [Fact]
        public void ReportIsPrinted()
        {
            PROCESS p = Sample();
            Data data = Show(p, Folder());
            string pdf = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "PDF");
            // Files already in the folder from earlier runs are counted, so only a new PDF passes
            // the check.
            int before = Directory.Exists(pdf) ? Directory.GetFiles(pdf, "*.pdf").Length : 0;
            data.PrintReport();
            // The test polls for up to 20 seconds, because the printed file appears some time
            // after PrintReport returns.
            Assert.True(UI.Pump(() => Directory.Exists(pdf) && Directory.GetFiles(pdf, "*.pdf").Length > before, 20000));
            data.Dispose();
        }

        [Fact]
        public void CertificateButtonFollowsTheSensorsCertificate()
        {
            PROCESS p = Sample();
            string certificates = Folder();
            Data data = Show(p, certificates);
            Assert.False(UI.Get<Button>(data, "bCertificate").Enabled);
            data.Dispose();
            // The file name ends with the serial the sample readings carry. The button should be
            // enabled only once such a file exists in the certificates folder.
            File.WriteAllText(Path.Combine(certificates, "20260101120000-1212345678.CAL.xml"), "<certificate/>");
            data = Show(p, certificates);
            Assert.True(UI.Get<Button>(data, "bCertificate").Enabled);
            data.Dispose();
        }
    }
}
