/*
 * Let the user pick a USB radio receiver and set device, pressure and report options. The
 * constructor loads the caller's values into the controls from InitializeComponent. bRefresh_Click
 * lists matching HID devices by a descriptive label, and Get_USB_HID maps the selected label back
 * to a device. bSave_Click replaces Radio with a new Receiver and closes with DialogResult.OK, and
 * the caller reads the public controls and Radio afterwards.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ProcessControlUnit
{
    partial class Setup : Form
    {
        /// <summary>
        /// Public so the caller can read it after an OK result; bSave_Click replaces whatever was
        /// passed in.
        /// </summary>
        public Receiver Radio;
        C420 PressureReader;

        public Setup(Receiver Radio, bool StartDevices, bool StopDevices, bool ReadPressure, int PressureRate, int PressureChannel, C420 PressureReader, bool PrintReportAfterStop, SECURITY.Security.PROGRAMMODE ProgramMode, bool RecordData, bool DownloadRecordedData)
        {
            InitializeComponent();
            // Runs before Radio is assigned, with null arguments the handler never reads; the
            // combo text is still empty here.
            bRefresh_Click(null, null);

            this.Radio = Radio;
            this.cPrintReportAfterStop.Checked = PrintReportAfterStop;

            this.cbStartDevices.Checked = StartDevices;
            this.cbRecordData.Checked = RecordData;
            this.cbStopDevices.Checked = StopDevices;
            this.cbDownloadRecordedData.Checked = DownloadRecordedData;

            this.cReadPressure.Checked = ReadPressure;
            // Only channels inside the control's range of 1 to 16 are applied; 0 or 17 leaves the
            // default of 1.
            if (PressureChannel >= this.nudPressureChannel.Minimum && PressureChannel <= this.nudPressureChannel.Maximum)
                this.nudPressureChannel.Value = PressureChannel;

            // Not range-checked: NumericUpDown.Value throws ArgumentOutOfRangeException outside 0
            // to 86400.
            this.nudPressureRate.Value = PressureRate;

            this.PressureReader = PressureReader;

            // In LITE mode the pressure and report groups are hidden, but their controls keep the
            // values set above.
            if (ProgramMode == SECURITY.Security.PROGRAMMODE.LITE)
            {
                gbPressure.Visible = false;
                gbReport.Visible = false;
            }
        }

        private void Setup_Load(object sender, EventArgs e)
        {
            if (Radio != null)
            {
                cbRadioReceiver.Text = Radio.usbhid.ToString();
                // Any pairing mode other than START selects the list option.
                if (Radio.PairingMode == Receiver.PAIRING.START)
                    rbPairingModeStart.Checked = true;
                else
                    rbPairingModeList.Checked = true;
            }
            else
            {
                // With no receiver yet, start mode is preselected and the pairing dialog cannot be
                // opened.
                rbPairingModeStart.Checked = true;
                bPairing.Enabled = false;
            }
        }

        private void bRefresh_Click(object sender, EventArgs e)
        {
            string currentValue = cbRadioReceiver.Text;
            cbRadioReceiver.Items.Clear();

            string[] fileNames = USBHID.USB_HID.getHidDevices();

            for (int i = 0; i < fileNames.Length; i++)
            {
                USBHID.USB_HID h = USBHID.USB_HID.getDeviceFile(fileNames[i]);
                USBHID.HIDD_ATTRIBUTES attributes = h.getHidAttributes();
                // Only vendor 0x04D8, product 0xFDFB devices are listed. Get_USB_HID rebuilds this
                // exact label to find the device again, so both strings must stay identical.
                if (attributes.VendorID == 0x04D8 && attributes.ProductID == 0xFDFB)
                    cbRadioReceiver.Items.Add("Radio receiver (" + h.GetManufacturerString() + "/" + h.GetProductString() + ": " + h.GetSerialNumberString() + ")");
                h.close();
            }

            cbRadioReceiver.Text = currentValue;
            // Opens the list so the user sees the refreshed choices at once.
            cbRadioReceiver.DroppedDown = true;
        }

        /// <summary>
        /// Returns the first device whose rebuilt label equals the combo text, or null. The
        /// returned object has already had close() called.
        /// </summary>
        private USBHID.USB_HID Get_USB_HID()
        {
            string[] fileNames = USBHID.USB_HID.getHidDevices();
            for (int i = 0; i < fileNames.Length; i++)
            {
                USBHID.USB_HID h = USBHID.USB_HID.getDeviceFile(fileNames[i]);
                USBHID.HIDD_ATTRIBUTES attributes = h.getHidAttributes();
                if (attributes.VendorID == 0x04D8 && attributes.ProductID == 0xFDFB && cbRadioReceiver.Text == ("Radio receiver (" + h.GetManufacturerString() + "/" + h.GetProductString() + ": " + h.GetSerialNumberString() + ")"))
                {
                    h.close();
                    return h;
                }
                h.close();
            }
            return null;
        }

        private void bPairing_Click(object sender, EventArgs e)
        {
            errorProvider1.Clear();
            // An existing Radio with empty text passes this check, but Get_USB_HID then finds no
            // label equal to "" and reports the receiver as not valid.
            if (this.Radio == null && this.cbRadioReceiver.Text == "")
                errorProvider1.SetError(this.cbRadioReceiver, "No Receiver Selected");
            else
            {
                USBHID.USB_HID usbhid = Get_USB_HID();
                if (usbhid == null)
                    errorProvider1.SetError(cbRadioReceiver, "Receiver Not Valid");
                else
                {
                    // The found device only confirms the selection is valid; the Pairing dialog
                    // receives the current Radio. List mode is chosen after it closes.
                    Pairing pairing = new Pairing(this.Radio);
                    pairing.ShowDialog();
                    rbPairingModeList.Checked = true;
                }
            }
        }

        private void bSave_Click(object sender, EventArgs e)
        {
            errorProvider1.Clear();
            if (this.Radio == null && this.cbRadioReceiver.Text == "")
                errorProvider1.SetError(this.cbRadioReceiver, "No Receiver Selected");
            else
            {
                USBHID.USB_HID usbhid = Get_USB_HID();

                if (usbhid == null)
                    errorProvider1.SetError(cbRadioReceiver, "Receiver Not Valid");
                else
                {
                    // If an old Radio exists, its Paired list is kept before it is closed and
                    // replaced; otherwise an empty list is carried.
                    List<UInt16> PairedByPC = new List<UInt16>();
                    if (this.Radio != null)
                    {
                        this.Radio.Close();
                        PairedByPC = this.Radio.Paired;
                        this.Radio = null;
                    }

                    this.Radio = new Receiver(usbhid);

                    // The old paired list carries over only in list mode; in start mode the new
                    // Receiver keeps what its constructor set.
                    if (rbPairingModeList.Checked)
                    {
                        this.Radio.PairingMode = Receiver.PAIRING.LIST;
                        this.Radio.Paired = PairedByPC;
                    }

                    // Setting DialogResult closes the modal form. On either error the form stays
                    // open, since bSave has no DialogResult of its own.
                    this.DialogResult = DialogResult.OK;
                }
            }
        }

        /// <summary>
        /// Record and download both depend on start. Clearing cbRecordData also fires its own
        /// handler, which clears download again.
        /// </summary>
        private void cbStartDevices_CheckedChanged(object sender, EventArgs e)
        {
            if (!cbStartDevices.Checked)
            {
                if (cbRecordData.Checked)
                    cbRecordData.Checked = false;

                if (cbDownloadRecordedData.Checked)
                    cbDownloadRecordedData.Checked = false;
            }
        }

        private void cbStopDevices_CheckedChanged(object sender, EventArgs e)
        {
            // Download also depends on stop being checked.
            if (!cbStopDevices.Checked && cbDownloadRecordedData.Checked)
                cbDownloadRecordedData.Checked = false;
        }

        private void cbRecordData_CheckedChanged(object sender, EventArgs e)
        {
            // Download is only offered while recording is on.
            if (!cbRecordData.Checked && cbDownloadRecordedData.Checked)
                cbDownloadRecordedData.Checked = false;
        }
    }
}
