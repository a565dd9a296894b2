using System;
using System.Windows.Forms;

namespace ProcessControlUnit
{
    /// <summary>
    /// Lists the loggers the receiver hears; the ones checked on OK become its paired loggers.
    /// </summary>
    public class Pairing : Form
    {
        Receiver Radio;
        public CheckedListBox clbLoggers = new CheckedListBox();
        public Button bOK = new Button();
        Button bCancel = new Button();
        Timer tTimer = new Timer();

        public Pairing(Receiver Radio)
        {
            this.Radio = Radio;
            Text = "Pairing";
            ClientSize = new System.Drawing.Size(280, 240);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            clbLoggers.SetBounds(8, 8, 264, 190);
            clbLoggers.CheckOnClick = true;
            bOK.Text = "OK";
            bOK.SetBounds(116, 206, 75, 25);
            bOK.Click += bOK_Click;
            bCancel.Text = "Cancel";
            bCancel.SetBounds(197, 206, 75, 25);
            bCancel.DialogResult = DialogResult.Cancel;
            Controls.AddRange(new Control[] { clbLoggers, bOK, bCancel });
            AcceptButton = bOK;
            CancelButton = bCancel;
            tTimer.Interval = 500;
            tTimer.Tick += tTimer_Tick;
            // The tick uses Radio without a null check, so the timer runs only when there is a
            // receiver.
            tTimer.Enabled = Radio != null;
            // Stops the polling once the dialog is closed.
            FormClosed += (s, e) => tTimer.Dispose();
            if (Radio != null)
                foreach (ushort id in Radio.Paired)
                    clbLoggers.Items.Add(id, true);
        }

        /// <summary>
        /// While the dialog is open the receiver hears every logger.
        /// </summary>
        void tTimer_Tick(object sender, EventArgs e)
        {
            // The mode is put back after each poll, so the receiver's own filter is unchanged once
            // the dialog closes.
            Receiver.MODE mode = Radio.Mode;
            Radio.Mode = Receiver.MODE.ALL;
            Radio.Handle();
            Radio.Mode = mode;
            while (Radio.Inbox.Count > 0)
            {
                // The ids are added boxed as ushort. Contains compares by value, so a logger is
                // listed once.
                ushort id = ((Receiver.ReceiveRebuild)Radio.Inbox.Dequeue()).id;
                if (!clbLoggers.Items.Contains(id))
                    clbLoggers.Items.Add(id);
            }
        }

        void bOK_Click(object sender, EventArgs e)
        {
            if (Radio != null)
            {
                // The list is refilled in place, so anything holding the same list object sees the
                // new pairing.
                Radio.Paired.Clear();
                foreach (ushort id in clbLoggers.CheckedItems)
                    Radio.Paired.Add(id);
            }
            // Setting DialogResult closes the modal dialog.
            DialogResult = DialogResult.OK;
        }
    }
}
