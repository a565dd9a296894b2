using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using USBHID;

namespace ProcessControlUnit
{
    /// <summary>
    /// The radio receiver. Its input reports carry a stream of radio packets: report ID 0, a
    /// count n (0..63), then n bytes of the stream, so a packet may span reports. A packet is its
    /// length L, then L bytes: endpoint, family, type (1 byte each), radio address (2 bytes),
    /// serial (4), calibration expiry (4, seconds since 1 January 2000) and the logger's data.
    /// Little-endian. An output report [0, 'L', code] sets the LED.
    /// </summary>
    public class Receiver
    {
        public enum MODE { ALL, PAIRED }
        public enum PAIRING { START, LIST }

        public class ReceiveRebuild
        {
            public byte endpoint;
            public byte family;
            public byte type;
            public ushort id;
            public uint serial;
            public DateTime when;
            public DateTime expiry;
            public byte[] data;
        }

        public USB_HID usbhid;
        public MODE Mode = MODE.ALL;
        public PAIRING PairingMode = PAIRING.START;
        public List<UInt16> Paired = new List<UInt16>();
        public Queue Inbox = new Queue();
        List<byte> stream = new List<byte>();
        List<DateTime> heard = new List<DateTime>();
        DateTime served = DateTime.MinValue;
        Thread reader;

        public Receiver(USB_HID usbhid)
        {
            this.usbhid = usbhid;
            usbhid.reopen();
            reader = usbhid.ReadStream(stream, heard);
        }

        /// <summary>
        /// Rebuilds the whole packets received so far into Inbox, each with the time its last byte
        /// was heard, and returns how many are queued. The packets heard while Handle was not
        /// called for more than 5 s (a dialog holding the unit's timer) are old news and dropped.
        /// A receiver that is gone leaves usbhid null.
        /// </summary>
        public int Handle()
        {
            if (usbhid == null)
                return Inbox.Count;
            if (!reader.IsAlive)
            {
                usbhid.reopen();
                if (usbhid.GetSerialNumberString() == null)
                {
                    usbhid.close();
                    usbhid = null;
                    return Inbox.Count;
                }
                reader = usbhid.ReadStream(stream, heard);
            }
            bool unserved = (DateTime.Now - served).TotalSeconds > 5;
            served = DateTime.Now;
            while (true)
            {
                byte[] p;
                DateTime when;
                lock (stream)
                {
                    if (stream.Count == 0 || stream.Count <= stream[0])
                        break;
                    p = stream.GetRange(1, stream[0]).ToArray();
                    when = heard[stream[0]];
                    heard.RemoveRange(0, 1 + stream[0]);
                    stream.RemoveRange(0, 1 + stream[0]);
                }
                if (p.Length < 13 || unserved)
                    continue;
                ReceiveRebuild rb = new ReceiveRebuild();
                rb.endpoint = p[0];
                rb.family = p[1];
                rb.type = p[2];
                rb.id = BitConverter.ToUInt16(p, 3);
                rb.serial = BitConverter.ToUInt32(p, 5);
                rb.expiry = new DateTime(2000, 1, 1).AddSeconds(BitConverter.ToUInt32(p, 9));
                rb.when = when;
                rb.data = new byte[p.Length - 13];
                Array.Copy(p, 13, rb.data, 0, rb.data.Length);
                if (Mode != MODE.PAIRED || Paired.Contains(rb.id))
                    Inbox.Enqueue(rb);
            }
            return Inbox.Count;
        }

        /// <summary>
        /// 0 off, 1 green (target reached), 2 white (within PreTarget).
        /// </summary>
        public void LED(int code)
        {
            if (usbhid == null || usbhid.IsClosed())
                return;
            byte[] report = new byte[65];
            report[1] = (byte)'L';
            report[2] = (byte)code;
            int written = 0;
            FILEIO.FileIO.WriteFile(usbhid.OUT, report, report.Length, ref written, 0);
        }

        public void Close()
        {
            if (usbhid != null)
                usbhid.close();
        }
    }
}
