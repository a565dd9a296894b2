using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using ProcessControlUnit;
using SECURITY;

namespace ProcessMonitor
{
    /// <summary>
    /// The main window: one ProcessControlUnit per autoclave, side by side. Each unit is a folder
    /// holding setup.xml under Root; the certificates folder sits beside them.
    /// </summary>
    public class MainForm : Form
    {
        public static readonly string DefaultRoot = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + Path.DirectorySeparatorChar + Application.CompanyName;
        public const string CertificateFolder = "Certificates";

        string Root;
        string CertificateDirectory;
        Security.PROGRAMMODE ProgramMode;
        C420 PressureReader = new C420();
        ToolStrip tsToolbar;
        ToolStripButton tsbNew;
        ToolStripButton tsbDelete;
        ToolStripLabel tslMessage;
        public FlowLayoutPanel pUnits;

        public MainForm(string Root)
        {
            InitializeComponent();
            this.Root = Root;
            CertificateDirectory = Root + Path.DirectorySeparatorChar + CertificateFolder;
            Directory.CreateDirectory(CertificateDirectory);
            // The dongle's label and challenge table belong to the licensed installation and are
            // not part of this source: without them, and without the dongle, the check refuses.
            SecureMetric licence = new SecureMetric("0", new byte[10, 8]);
            ProgramMode = licence.Check() ? Security.PROGRAMMODE.PRO : Security.PROGRAMMODE.LITE;
            Text = "Process Monitor (" + ProgramMode + ")";
            foreach (string folder in Directory.GetDirectories(Root))
            {
                ProcessControlUnit.ProcessControlUnit pcu = ProcessControlUnit.ProcessControlUnit.LoadFromConfiguration(CertificateDirectory, folder, ProgramMode);
                if (pcu != null)
                {
                    pcu.SetPressureReader(PressureReader);
                    pUnits.Controls.Add(pcu);
                }
            }
        }

        public List<ProcessControlUnit.ProcessControlUnit> Units
        {
            get
            {
                List<ProcessControlUnit.ProcessControlUnit> units = new List<ProcessControlUnit.ProcessControlUnit>();
                foreach (Control c in pUnits.Controls)
                    units.Add((ProcessControlUnit.ProcessControlUnit)c);
                return units;
            }
        }

        /// <summary>
        /// Adds a unit under the first free name "Autoclave N" and saves it, so it is there at the
        /// next start.
        /// </summary>
        public void tsbNew_Click(object sender, EventArgs e)
        {
            int n = 1;
            while (Directory.Exists(Root + Path.DirectorySeparatorChar + "Autoclave " + n))
                n++;
            ProcessControlUnit.ProcessControlUnit pcu = new ProcessControlUnit.ProcessControlUnit(CertificateDirectory, Root, "Autoclave " + n, PressureReader, ProgramMode);
            pcu.SaveConfiguration(pcu.Root);
            pUnits.Controls.Add(pcu);
        }

        /// <summary>
        /// Removes the unit picked in ListPCU, with its folder.
        /// </summary>
        public void tsbDelete_Click(object sender, EventArgs e)
        {
            ListPCU list = new ListPCU();
            list.lbPCU.Items.AddRange(Units.ToArray());
            if (list.ShowDialog(this) == DialogResult.OK && list.lbPCU.SelectedItem != null)
                Delete((ProcessControlUnit.ProcessControlUnit)list.lbPCU.SelectedItem);
        }

        public void Delete(ProcessControlUnit.ProcessControlUnit pcu)
        {
            pUnits.Controls.Remove(pcu);
            ((IDisposable)pcu).Dispose();
            Directory.Delete(pcu.Root, true);
        }

        /// <summary>
        /// Quitting is refused while a unit runs a process.
        /// </summary>
        void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            foreach (ProcessControlUnit.ProcessControlUnit pcu in Units)
                if (!pcu.CanQuit())
                {
                    e.Cancel = true;
                    tslMessage.Text = "Stop the running processes before quitting";
                    return;
                }
            PressureReader.disconnect();
        }

        void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MainForm));
            tsToolbar = new ToolStrip();
            tsbNew = new ToolStripButton("New");
            tsbDelete = new ToolStripButton("Delete");
            tslMessage = new ToolStripLabel();
            pUnits = new FlowLayoutPanel();
            tsbNew.Click += tsbNew_Click;
            tsbDelete.Click += tsbDelete_Click;
            tslMessage.Alignment = ToolStripItemAlignment.Right;
            tsToolbar.Items.AddRange(new ToolStripItem[] { tsbNew, tsbDelete, tslMessage });
            pUnits.Dock = DockStyle.Fill;
            pUnits.AutoScroll = true;
            pUnits.WrapContents = false;
            Controls.Add(pUnits);
            Controls.Add(tsToolbar);
            ClientSize = new System.Drawing.Size(1000, 420);
            Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            FormClosing += MainForm_FormClosing;
        }
    }
}
