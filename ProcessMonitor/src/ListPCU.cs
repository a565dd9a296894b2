/*
 * A fixed-size modal dialog that shows a list box and lets the user cancel or confirm a deletion.
 * It reports the choice only through DialogResult. Cancel comes from the Cancel button's own
 * DialogResult or from Escape, while OK is set only after a Yes to the warning prompt. The form
 * never fills the public list box or reads its selection itself.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ProcessMonitor
{
    public class ListPCU : Form
    {
        private Button bCancel;
        private Button bDelete;
        public ListBox lbPCU;
        private IContainer components = null;

        public ListPCU ()
        {
            InitializeComponent();
        }

        private void bDelete_Click (object sender, System.EventArgs e)
        {
            // Any answer other than Yes leaves DialogResult unset, so the dialog stays open.
            if (MessageBox.Show("ALL DATA WILL BE ERASED. CONTINUE WITH DELETION ?", "WARNING", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes) return;
            // Setting DialogResult on a modal form closes it, and ShowDialog returns OK as the
            // confirmation.
            DialogResult = DialogResult.OK;
        }

        protected override void Dispose (bool disposing)
        {
            // Controls are disposed by base.Dispose through the Controls collection, so only
            // designer components need handling here.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent ()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ListPCU));
            bCancel = new Button();
            bDelete = new Button();
            lbPCU = new ListBox();
            // Layout stays suspended until every control is configured, avoiding repeated
            // relayouts.
            SuspendLayout();
            // 
            // bCancel
            // 
            bCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            // This value alone closes the dialog, while Delete has none and relies on its click
            // handler.
            bCancel.DialogResult = DialogResult.Cancel;
            bCancel.Location = new Point(12, 227);
            bCancel.Name = "bCancel";
            bCancel.Size = new Size(75, 23);
            bCancel.TabIndex = 0;
            bCancel.Text = "Cancel";
            bCancel.UseVisualStyleBackColor = true;
            // 
            // bDelete
            // 
            bDelete.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            bDelete.Location = new Point(197, 227);
            bDelete.Name = "bDelete";
            bDelete.Size = new Size(75, 23);
            bDelete.TabIndex = 1;
            bDelete.Text = "Delete";
            bDelete.UseVisualStyleBackColor = true;
            bDelete.Click += new System.EventHandler(bDelete_Click);
            // 
            // lbPCU
            // 
            lbPCU.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            lbPCU.FormattingEnabled = true;
            lbPCU.Location = new Point(12, 12);
            lbPCU.Name = "lbPCU";
            lbPCU.Size = new Size(260, 199);
            lbPCU.TabIndex = 2;
            // 
            // ListPCU
            // 
            AcceptButton = bDelete;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = bCancel;
            ClientSize = new Size(284, 262);
            // Without a control box, the title bar offers no close button.
            ControlBox = false;
            Controls.Add(lbPCU);
            Controls.Add(bDelete);
            Controls.Add(bCancel);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            Icon = (Icon)resources.GetObject("$this.Icon");
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ListPCU";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Select Autoclave";
            ResumeLayout(false);
        }
    }
}
