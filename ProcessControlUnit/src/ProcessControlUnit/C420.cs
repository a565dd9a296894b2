/*
 * Talks to a USB HID device by exchanging reports whose second byte is a message type and whose
 * later bytes are the payload, and converts the device's ADC counts into pressure using a
 * calibration table kept in its flash. C420 keeps one outgoing and one incoming report slot.
 * serve() is the pump that moves them: it collects a finished background read into messageIn,
 * starts the next read on a new thread, and writes any queued messageOut. usbSend and
 * usbSendAndWait fill and drain those slots by calling serve() in polling loops, and connect
 * supplies the device handle they all go through. GetCalibration and SetCalibration move the
 * 1536-byte Configuration420 table in 48-byte blocks, and Counts2Pressure decodes one channel of
 * it.
 */
using System;
using System.Text;
using System.Threading;
using System.Runtime.InteropServices;
using USBHID;
using FILEIO;

namespace ProcessControlUnit
{
    #region Messaggi di comando pressa
    public partial class C420_MESSAGE
    {
        /// <summary>
        /// Message type code; fromRaw takes it from the second byte of a received report, and
        /// usbSend writes it to that same position.
        /// </summary>
        public byte type;
        /// <summary>
        /// Payload; a new message holds 63 zeroed bytes, while fromRaw replaces this with an array
        /// one byte shorter than the raw report.
        /// </summary>
        public byte[] data = new byte[63];

        /// <summary>
        /// Picks the subclass from raw[1] and returns null for any other type value. The payload is
        /// raw[2] up to raw[Length-3]. For a 65-byte report, data gets 64 bytes, of which indexes 0
        /// to 60 are filled and the rest stay zero.
        /// </summary>
        public static C420_MESSAGE fromRaw(byte[] raw)
        {
            C420_MESSAGE msg;

            switch (raw[1])
            {
                case C420_MESSAGE.TYPE_ID: msg = new C420_MESSAGE_ID(); break;
                case C420_MESSAGE.TYPE_VALUES: msg = new C420_MESSAGE_VALUES(); break;
                case C420_MESSAGE.TYPE_FLASH_ERASE: msg = new C420_MESSAGE_FLASH_ERASE(); break;
                case C420_MESSAGE.TYPE_FLASH_WRITE: msg = new C420_MESSAGE_FLASH_WRITE(); break;
                case C420_MESSAGE.TYPE_FLASH_READ: msg = new C420_MESSAGE_FLASH_READ(); break;

                default: return null;
            }

            msg.data = new byte[raw.Length - 1];

            for (int i = 2; i < raw.Length - 2; i++)
                msg.data[i - 2] = raw[i];

            return msg;
        }

    }

    public class C420_MESSAGE_ID : C420_MESSAGE
    {
        public C420_MESSAGE_ID() { type = TYPE_ID; }

        /// <summary>
        /// Reads bytes as one char each until the first zero or 63 bytes, and returns null if type
        /// was changed away from TYPE_ID.
        /// </summary>
        public string getName()
        {
            if (type != C420_MESSAGE.TYPE_ID)
                return null;

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < 63 && data[i] != 0; i++)
                sb.Append((char)data[i]);

            return sb.ToString();
        }
    }

    public class C420_MESSAGE_FLASH_ERASE : C420_MESSAGE
    {
        public C420_MESSAGE_FLASH_ERASE()
        {
            type = TYPE_FLASH_ERASE;
            // The payload is the ASCII text ERASEFLASH followed by a zero byte; the remaining 52
            // bytes stay zero.
            data[0] = (byte)'E';
            data[1] = (byte)'R';
            data[2] = (byte)'A';
            data[3] = (byte)'S';
            data[4] = (byte)'E';
            data[5] = (byte)'F';
            data[6] = (byte)'L';
            data[7] = (byte)'A';
            data[8] = (byte)'S';
            data[9] = (byte)'H';
            data[10] = (byte)'\0';
        }
    }

    public class C420_MESSAGE_VALUES : C420_MESSAGE
    {
        public C420_MESSAGE_VALUES() { type = C420_MESSAGE.TYPE_VALUES; }

        /// <summary>
        /// data[0] is a status byte. Zero means data[1..4] hold an Int32 in the machine's byte
        /// order; any other value yields int.MaxValue as the no-value result.
        /// </summary>
        public int raw
        {
            get
            {
                if (data[0] == 0)
                    return BitConverter.ToInt32(data, 1);
                else return int.MaxValue;
            }
        }
    }
    #endregion

    #region Protocollo pressa
    public class C420
    {
        /// <summary>
        /// Null means not connected; isConnected and serve go by this alone.
        /// </summary>
        USB_HID usbhid = null;

        /// <summary>
        /// Set by disconnect so that serve stops starting reads and asynchReader discards its
        /// result; connect clears it again.
        /// </summary>
        private bool terminating = false;
        /// <summary>
        /// At most one reader thread exists at a time. serve nulls this once the thread has ended
        /// and serve has taken its result.
        /// </summary>
        private Thread asynchInThread = null;

        /// <summary>
        /// Single-slot outgoing report: usbSend fills it only when it is empty, and serve writes it
        /// and empties it.
        /// </summary>
        private byte[] messageOut = null;
        /// <summary>
        /// Single-slot incoming report; a newer report replaces one that has not been consumed yet.
        /// </summary>
        private byte[] messageIn = null;

        /// <summary>
        /// Cached on the first serve call that queries it successfully, and reused afterwards.
        /// </summary>
        private HIDP_CAPS caps = null;
        /// <summary>
        /// Managed copy of the last read. It is null after a failed read, which tells serve there
        /// is no message.
        /// </summary>
        private byte[] inputReportBuffer = null;
        /// <summary>
        /// Both blocks are allocated for each read in serve and freed by asynchReader.
        /// </summary>
        private IntPtr unManagedBuffer = IntPtr.Zero;
        private IntPtr unManagedOverlapped = IntPtr.Zero;

        /// <summary>
        /// Cached calibration; null makes Counts2Pressure fetch it again from the device.
        /// </summary>
        public Configuration420 Configuration = null;

        #region connessione
        public bool isConnected
        {
            get { return usbhid != null; }
        }

        /// <summary>
        /// Sets terminating so serve stops re-arming, then keeps polling for up to 2 seconds to
        /// let an outstanding read finish before the handle is closed. The cached calibration is
        /// always dropped, even when not connected.
        /// </summary>
        public void disconnect()
        {
            if (usbhid != null)
            {
                terminating = true;
                int start = Environment.TickCount;
                // The TickCount difference stays correct across the counter's wraparound, because
                // int subtraction wraps the same way.
                while (asynchInThread != null && Environment.TickCount - start < 2000)
                {
                    Thread.Sleep(10);
                    // serve is what clears asynchInThread once the reader has ended, so the loop
                    // ends through this call.
                    serve();
                }
                usbhid.close();
                usbhid = null;
            }
            Configuration = null;
        }

        /// <summary>
        /// Only stores the handle and resets state; no report traffic happens until serve runs.
        /// Clearing Configuration makes the next Counts2Pressure call read the calibration from
        /// this device.
        /// </summary>
        public void connect(USBHID.USB_HID usbhid)
        {
            terminating = false;
            this.usbhid = usbhid;
            Configuration = null;
        }
        #endregion

        #region protocollo
        /// <summary>
        /// Runs on its own thread and performs one blocking report read, then frees the event and
        /// the unmanaged buffers. On failure, a short read or once terminating, it nulls
        /// inputReportBuffer, which serve() takes as "no message" when the thread ends.
        /// </summary>
        private void asynchReader()
        {
            int bytesRead = 0;

            if (terminating || !FILEIO.FileIO.ReadFile(usbhid.IN, unManagedBuffer, inputReportBuffer.Length, ref bytesRead, unManagedOverlapped) || bytesRead != inputReportBuffer.Length)
                inputReportBuffer = null;
            else
                Marshal.Copy(unManagedBuffer, inputReportBuffer, 0, bytesRead);
            // The event handle is read back from the unmanaged copy because the managed
            // NativeOverlapped was a local variable of serve.
            FileIO.CloseHandle(((NativeOverlapped)Marshal.PtrToStructure(unManagedOverlapped, typeof(NativeOverlapped))).EventHandle);
            Marshal.FreeHGlobal(unManagedOverlapped);
            Marshal.FreeHGlobal(unManagedBuffer);
        }

        /// <summary>
        /// Must be called repeatedly; each call does at most one collect-and-start step and one
        /// write. If the capabilities can't be read, it reopens the device and returns, so the next
        /// call retries. usbSend, usbSendAndWait and disconnect all call it inside their wait
        /// loops.
        /// </summary>
        public void serve()
        {
            int i;

            if (usbhid == null)
                return;

            if (caps == null)
                caps = usbhid.getHidCapabilities();
            if (caps == null)
            {
                usbhid.reopen();
                return;
            }

            #region stato pipe di ricezione
            if (caps.InputReportByteLength != 0 && !usbhid.IN.IsInvalid)
            {
                // Runs once per completed read. After a failed read it returns without starting a
                // new read or writing, leaving both to the next call.
                if (asynchInThread != null && !asynchInThread.IsAlive)
                {
                    asynchInThread = null;
                    if (inputReportBuffer != null)
                    {
                        // A separate array is needed because Array.Resize below keeps the same
                        // array when the size is unchanged. Without it, the next read's
                        // Marshal.Copy would overwrite messageIn.
                        messageIn = new byte[inputReportBuffer.Length];
                        for (i = 0; i < messageIn.Length; i++)
                            messageIn[i] = inputReportBuffer[i];
                    }
                    else return;
                }

                // Each read gets a new auto-reset event and new unmanaged buffers sized to
                // InputReportByteLength; asynchReader frees them. None is armed once terminating.
                if (asynchInThread == null && !terminating)
                {
                    NativeOverlapped Overlapped = new NativeOverlapped();

                    // Array.Resize on null creates a new array, so this also rebuilds the buffer
                    // after a failed read.
                    Array.Resize<byte>(ref inputReportBuffer, (int)caps.InputReportByteLength);
                    IntPtr hEventReadInput = FileIO.CreateEvent(IntPtr.Zero, false, false, string.Empty);

                    Overlapped.OffsetLow = 0;
                    Overlapped.OffsetHigh = 0;
                    Overlapped.EventHandle = hEventReadInput;

                    unManagedBuffer = Marshal.AllocHGlobal(inputReportBuffer.Length);
                    unManagedOverlapped = Marshal.AllocHGlobal(Marshal.SizeOf(Overlapped));

                    // The last argument is false because the block was just allocated and holds no
                    // earlier structure to release.
                    Marshal.StructureToPtr(Overlapped, unManagedOverlapped, false);

                    asynchInThread = new Thread(asynchReader);
                    asynchInThread.Priority = ThreadPriority.BelowNormal;
                    asynchInThread.Start();
                }
            }
            #endregion

            #region stato pipe di trasmissione
            if (caps.OutputReportByteLength != 0 && !usbhid.OUT.IsInvalid)
            {
                int written = 0;
                if (messageOut != null)
                {
                    // The report always has OutputReportByteLength bytes, so messageOut is cut
                    // short or zero-padded to fit. With a 65-byte report and a 67-byte messageOut
                    // from usbSend, the two dropped bytes are usbSend's trailing zeros.
                    byte[] outputReportBuffer = new byte[caps.OutputReportByteLength];
                    int outLen = outputReportBuffer.Length;
                    if (outLen > messageOut.Length)
                        outLen = messageOut.Length;

                    for (i = 0; i < outLen; i++)
                        outputReportBuffer[i] = messageOut[i];

                    // messageOut is cleared after this call whatever WriteFile returns.
                    FileIO.WriteFile(usbhid.OUT, outputReportBuffer, outputReportBuffer.Length, ref written, 0);
                    messageOut = null;
                }
            }
            #endregion
        }

        /// <summary>
        /// Builds a report of ID 0, the type, the payload and two trailing zero bytes. It then
        /// waits up to one second, calling serve every 100 ms, for the outgoing slot to empty. True
        /// means the report is queued, not written; the write happens on a later serve call. On
        /// timeout it reopens the device and returns false.
        /// </summary>
        public bool usbSend(C420_MESSAGE message)
        {
            byte[] outputReportBuffer = new byte[message.data.Length + 4];

            outputReportBuffer[0] = 0;
            outputReportBuffer[1] = message.type;
            for (int i = 0; i < message.data.Length; i++)
                outputReportBuffer[i + 2] = message.data[i];

            int timeout = Environment.TickCount;
            while (messageOut != null)
            {
                if (Environment.TickCount - timeout >= 1000)
                {
                    usbhid.reopen();
                    return false;
                }
                Thread.Sleep(100);
                serve();
            }

            messageOut = outputReportBuffer;
            return true;
        }

        public C420_MESSAGE usbSendAndWait(C420_MESSAGE message)
        {
            int start;
            // Drops any report left over from earlier traffic so it can't be taken as this reply.
            if (messageIn != null)
                messageIn = null;
            if (!usbSend(message))
                return null;

            start = Environment.TickCount;
            // Replies are matched by type byte alone. Every other report is discarded, and one
            // with type 0xff also restarts the 2-second window, so such reports keep the wait
            // going. A timeout reopens the device and returns null.
            while (true)
            {
                while (messageIn == null)
                {
                    if (Environment.TickCount - start >= 2000)
                    {
                        usbhid.reopen();
                        return null;
                    }
                    Thread.Sleep(100);
                    serve();
                }

                if (messageIn[1] != message.type)
                {
                    if (messageIn[1] == 0xff)
                        start = Environment.TickCount;
                    messageIn = null;
                }
                else
                {
                    message = C420_MESSAGE.fromRaw(messageIn);
                    messageIn = null;
                    return message;
                }
            }
        }
        #endregion

        #region static utility
        /// <summary>
        /// Opens each HID device briefly to read its attributes and then closes it. Returns a newly
        /// opened handle for the first device matching the fixed vendor and product IDs, or null if
        /// none matches.
        /// </summary>
        public static USB_HID Find()
        {
            string[] inst = USBHID.USB_HID.getHidDevices();

            for (int i = 0; i < inst.Length; i++)
            {
                USBHID.USB_HID tst_usbhid = USBHID.USB_HID.getDeviceFile(inst[i]);
                USBHID.HIDD_ATTRIBUTES inp_attrib = tst_usbhid.getHidAttributes();

                tst_usbhid.close();
                tst_usbhid = null;

                if (inp_attrib.VendorID == 0x4d8 && inp_attrib.ProductID == 0x0040)
                    return USBHID.USB_HID.getDeviceFile(inst[i]);
            }

            return null;
        }
        #endregion

        /// <summary>
        /// Converte un valore in conteggi di conversione analogico digitale nella pressione
        /// </summary>
        /// <param name="Channel">Canale</param>
        /// <param name="Counts">Valore ADC</param>
        /// <returns>Pressione</returns>
        public double Counts2Pressure(int Channel, int Counts)
        {
            float m, q, a, b, c, d;
            // A failed fetch leaves Configuration null, so every later call repeats the device
            // exchange.
            if (Configuration == null)
                Configuration = GetCalibration();
            // Without a calibration, or for a channel outside 1 to 16, the raw count comes back
            // unchanged.
            if (Configuration == null || !Configuration.Get(Channel, out m, out q, out a, out b, out c, out d))
                return Counts;
            float C = m * Counts + q;
            // Example: m=0.5, q=1 and Counts=10 give C=6; with a=0, b=0, c=2 and d=3, the result
            // is 15.
            return a * C * C * C + b * C * C + c * C + d;
        }

        #region gestione configurazione
        /// <summary>
        /// Requests flash blocks at addresses 0, 1, 2 and so on, and copies 48 bytes from payload
        /// offset 7 of each reply, so the 1536-byte table takes 32 exchanges. A missing reply, a
        /// reply of another type, one not starting with 'R','D', or an exception returns null and
        /// leaves Configuration as it was. On success the table is cached.
        /// </summary>
        public Configuration420 GetCalibration()
        {
            byte[] Data = new byte[Configuration420.DATASIZE];
            C420_MESSAGE_FLASH_READ mesg = new C420_MESSAGE_FLASH_READ();

            C420_MESSAGE rmesg = null;

            Configuration420 C = new Configuration420();
            try
            {
                int i, j, k;

                for (i = j = 0; j < C.Data.Length; i++)
                {
                    mesg.Address = (byte)i;
                    rmesg = usbSendAndWait(mesg);

                    if (rmesg == null || !(rmesg is C420_MESSAGE_FLASH_READ) || rmesg.data[0] != 'R' || rmesg.data[1] != 'D')
                        return null;

                    for (k = 0; k < 48; k++)
                        C.Data[j++] = rmesg.data[7 + k];
                }
            }
            catch (Exception E)
            {
                return null;
            }

            Configuration = C;
            return C;
        }

        /// <summary>
        /// Erases the flash first and needs an "OK" reply of the erase type. It then writes blocks
        /// i=0..31 at byte offsets k=i*48 (0, 48, ... 1488), and each write needs an "OK" reply of
        /// the write type. A false return after the erase can leave only part of the table in
        /// flash. This method does not update Configuration.
        /// </summary>
        public bool SetCalibration(Configuration420 C)
        {
            C420_MESSAGE_FLASH_ERASE mesgE = new C420_MESSAGE_FLASH_ERASE();

            C420_MESSAGE rmesg = null;

            try
            {
                rmesg = usbSendAndWait(mesgE);
                if (rmesg == null || !(rmesg is C420_MESSAGE_FLASH_ERASE) || rmesg.data[0] != 'O' || rmesg.data[1] != 'K')
                    return false;
            }
            catch (Exception E) { return false; }

            C420_MESSAGE_FLASH_WRITE mesg = new C420_MESSAGE_FLASH_WRITE();

            try
            {
                int i, k;
                for (i = k = 0; k < C.Data.Length; i++, k = i * 48)
                {
                    mesg.Set(i, C.Data, k);
                    rmesg = usbSendAndWait(mesg);

                    if (rmesg == null || !(rmesg is C420_MESSAGE_FLASH_WRITE) || rmesg.data[0] != 'O' || rmesg.data[1] != 'K')
                        return false;
                }
            }
            catch (Exception E) { return false; }

            return true;
        }
        #endregion
    }

    
    #endregion

    #region Configuration420
    public class Configuration420
    {
        /// <summary>
        /// 1536 bytes, moved in 48-byte blocks. Get and Set use only the first 384 bytes (16
        /// channels of 24 bytes), and the rest is carried through unchanged.
        /// </summary>
        public const int DATASIZE = 64 * 24;
        public byte[] Data;

        public Configuration420()
        {
            this.Data = new byte[DATASIZE];
        }

        /// <summary>
        /// Stores the given array itself, so later edits through Set change the caller's array.
        /// </summary>
        public Configuration420(byte[] Data) { this.Data = Data; }

        /// <summary>
        /// legge l'i-esima configurazione
        /// </summary>
        /// <param name="C">indice</param>
        /// <param name="m">coefficiente conversione in mV</param>
        /// <param name="q">offset conversione in mV</param>
        /// <param name="a">primo coefficiente polinomio</param>
        /// <param name="b">secondo coefficiente polinomio</param>
        /// <param name="c">terzo coefficiente polinomio</param>
        /// <param name="d">quarto coefficiente polinomio</param>
        public bool Get(int C, out float m, out float q, out float a, out float b, out float c, out float d)
        {
            C--;    //La classe C nasce con indici da 0 a 15.
            m = q = a = b = c = d = float.NaN;
            // Channels outside 1 to 16 return false, with every output left as NaN.
            if (C < 0 || C > 15) return false;
            // Example: channel 3 becomes index 2 and offset 48, so m is at 48, q at 52, a at 56, b
            // at 60, c at 64 and d at 68.
            int ofs = 24 * C;
            m = BitConverter.ToSingle(Data, ofs);
            q = BitConverter.ToSingle(Data, ofs + 4);
            a = BitConverter.ToSingle(Data, ofs + 8);
            b = BitConverter.ToSingle(Data, ofs + 12);
            c = BitConverter.ToSingle(Data, ofs + 16);
            d = BitConverter.ToSingle(Data, ofs + 20);
            return true;
        }

        /// <summary>
        /// scrive l'i-esima configurazione
        /// </summary>
        /// <param name="C">indice</param>
        /// <param name="m">coefficiente conversione in mV</param>
        /// <param name="q">offset conversione in mV</param>
        /// <param name="a">primo coefficiente polinomio</param>
        /// <param name="b">secondo coefficiente polinomio</param>
        /// <param name="c">terzo coefficiente polinomio</param>
        /// <param name="d">quarto coefficiente polinomio</param>
        public bool Set(int C, float m, float q, float a, float b, float c, float d)
        {
            C--;
            
            // Uses the same range and 24-byte layout as Get; a channel out of range leaves Data
            // untouched.
            if (C < 0 || C > 15) return false;

            int ofs = 24 * C;
            byte[] data;

            // Each float is written as its four BitConverter bytes in machine byte order, matching
            // what Get reads back.
            data = BitConverter.GetBytes(m);
            foreach (byte item in data) Data[ofs++] = item;
            data = BitConverter.GetBytes(q);
            foreach (byte item in data) Data[ofs++] = item;
            data = BitConverter.GetBytes(a);
            foreach (byte item in data) Data[ofs++] = item;
            data = BitConverter.GetBytes(b);
            foreach (byte item in data) Data[ofs++] = item;
            data = BitConverter.GetBytes(c);
            foreach (byte item in data) Data[ofs++] = item;
            data = BitConverter.GetBytes(d);
            foreach (byte item in data) Data[ofs++] = item;

            return true;
        }
    }
    #endregion
}
