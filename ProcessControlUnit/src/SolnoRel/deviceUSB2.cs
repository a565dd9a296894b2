using System;
using System.Collections.Generic;
using USBHID;

namespace SolnoRel
{
    /// <summary>
    /// The USB disk interface: a HID device whose reports carry the logger link's bytes. A report
    /// is the report ID 0, a count n (0..63), then n bytes of the link, in both directions.
    /// </summary>
    public class deviceUSB2 : device
    {
        USB_HID usbhid;
        string[] paths = new string[0];
        List<byte> output = new List<byte>();
        List<byte> input = new List<byte>();

        public string[] listDevices()
        {
            List<string> found = new List<string>();
            foreach (string path in USB_HID.getHidDevices())
            {
                USB_HID h = USB_HID.getDeviceFile(path);
                string product = h.GetProductString();
                if (h.getHidAttributes().VendorID == 0x04D8 && product != null && product.ToUpper().Contains("DISKINTERFACE"))
                    found.Add(path);
                h.close();
            }
            paths = found.ToArray();
            return paths;
        }

        public bool open(int device, uint baud)
        {
            return device < paths.Length && open(paths[device], baud);
        }

        /// <summary>
        /// The speed has no meaning on USB.
        /// </summary>
        public bool open(string path, uint baud)
        {
            close();
            usbhid = USB_HID.getDeviceFile(path);
            if (usbhid.IN.IsInvalid || usbhid.OUT.IsInvalid)
            {
                usbhid.close();
                usbhid = null;
                return false;
            }
            usbhid.ReadStream(input);
            return true;
        }

        public bool close()
        {
            if (usbhid != null)
                usbhid.close();
            usbhid = null;
            return true;
        }

        /// <summary>
        /// Bytes are gathered and leave in reports when the reply is first asked for.
        /// </summary>
        public bool putByte(byte b)
        {
            if (usbhid == null)
                return false;
            output.Add(b);
            return true;
        }

        public bool getByte(ref byte b)
        {
            if (usbhid == null)
                return false;
            for (int sent = 0; sent < output.Count; sent += 63)
            {
                byte[] report = new byte[65];
                report[1] = (byte)Math.Min(63, output.Count - sent);
                output.CopyTo(sent, report, 2, report[1]);
                int written = 0;
                FILEIO.FileIO.WriteFile(usbhid.OUT, report, report.Length, ref written, 0);
            }
            output.Clear();
            lock (input)
            {
                if (input.Count == 0)
                    return false;
                b = input[0];
                input.RemoveAt(0);
            }
            return true;
        }

        public bool flush()
        {
            output.Clear();
            lock (input)
                input.Clear();
            return usbhid != null;
        }

        public bool synchronize()
        {
            return usbhid != null;
        }

        /// <summary>
        /// No line to set on USB: answers whether the interface is still there.
        /// </summary>
        public bool signal(bool on)
        {
            return usbhid != null && usbhid.GetSerialNumberString() != null;
        }

        public bool GetSerialNumber(out string s)
        {
            s = usbhid == null ? null : usbhid.GetSerialNumberString();
            if (s == null)
            {
                s = "";
                return false;
            }
            return true;
        }
    }
}
