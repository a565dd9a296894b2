/*
 * Drives serial-port boards: it finds ports whose description contains DISKINTERFACEHS and asks
 * WMI whether each port's USB vendor and product IDs match a fixed pair that marks a multi-bay
 * board. A multi-bay port is listed as ten entries of the form "COMx [n]", and open turns that
 * suffix into a zero-based channel that is ORed into the baud rate. Each byte putByte writes is
 * queued in ECHO, and checkEcho, called before every read and write, takes matching echoed bytes
 * back off the port. getByte reads through a 64-byte buffer, and close, which open, reopen and
 * Dispose all call, clears ECHO.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO.Ports;
using System.Management;

namespace SolnoRel
{
    /// <summary>
    /// Device class to implement RS232 based boards.
    /// It uses the .Net library for RS232 for the RS232 based dockdrivers.
    /// </summary>
    public class deviceRS232HD : device {
        /// <summary>
        /// Returns the flag from the last detection without querying WMI.
        /// </summary>
        public bool isMultiBay() {
            return MultiBay;
        }
        /// <summary>
        /// The result is cached per port name: repeating the last name returns the stored flag,
        /// while a new name resets the flag to false and runs a new WMI query.
        /// </summary>
        public bool isMultiBay(string portName) {
            if (portName.Equals(LastDetectedTypePort)) return MultiBay;
            LastDetectedTypePort = portName;
            MultiBay = false;
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("Select * From WIN32_SerialPort"))
            using (ManagementObjectCollection collection = searcher.Get())
            foreach (ManagementObject mo in collection) {
                try
                {
                    // A missing property throws, and the empty catch below skips that port entry.
                    if (mo.Properties["DeviceID"].Value.Equals(portName))
                    {
                        string pnpDeviceID = mo.Properties["PnpDeviceID"].Value.ToString();
                        // The ID is split on backslash, then on "&", then on "_": for example
                        // "USB\VID_04D8&PID_000A\..." yields "04D8" and "000A", which are compared
                        // with the fixed values.
                        string[] dataNames = pnpDeviceID.Split('\\');
                        if (dataNames.Length > 1 && dataNames[0].Equals("USB"))
                        {
                            string[] dataIDs = dataNames[1].Split('&');
                            if (dataIDs.Length > 1 && dataIDs[0].StartsWith("VID") && dataIDs[1].StartsWith("PID"))
                            {
                                string[] dataVIDs = dataIDs[0].Split('_');
                                if (dataVIDs.Length > 1 && dataVIDs[1].Equals("04D8"))
                                {
                                    string[] dataPIDs = dataIDs[1].Split('_');
                                    if (dataPIDs.Length > 1 && dataPIDs[1].Equals("000A"))
                                    {
                                        MultiBay = true;
                                        return MultiBay;
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception) { }
            }
            return MultiBay;
        }
        /// <summary>
        /// Filled by listDevices and indexed by open(int).
        /// </summary>
        private string[] portNames = new string[] { };
        /// <summary>
        /// Zero-based bay number, set by open from a "[n]" suffix or by setChannel.
        /// </summary>
        private byte channel;
        private bool MultiBay;

        /// <summary>
        /// Cache key for isMultiBay; starts empty so the first real port name always triggers a
        /// query.
        /// </summary>
        private string LastDetectedTypePort = "";
        /// <summary>
        /// Holds bytes written but not yet seen echoed back.
        /// </summary>
        public Queue ECHO = new Queue();
        private byte[] oneByteArray = new byte[1];

        private const uint inBufferSize = 64;
        /// <summary>
        /// inBufferNext is the read index and inBufferLength the fill count; they are equal when
        /// the buffer is empty.
        /// </summary>
        private uint inBufferNext;
        private uint inBufferLength;
        private byte[] inBuffer = new byte[inBufferSize];

        public SerialPort port;
        /// <summary>
        /// The requested rate without channel bits, which synchronize divides.
        /// </summary>
        private uint baudRate;

        public deviceRS232HD() {
            channel = 0;
            MultiBay = false;
        }

        public string[] listDevices(bool all) {
            List<string> foundPorts = new List<string>();
            try {
                List<COMPortInfo> comPortInfoList = COMPortInfo.GetCOMPortsInfo();

                if (comPortInfoList != null) {
                    foreach (COMPortInfo comPort in comPortInfoList) {
                        if (comPort.Description.ToUpper().Contains("DISKINTERFACEHS")) foundPorts.Add(comPort.Name);
                    }
                }
            }
            catch (Exception) { }
            // The first pass counts entries and the second fills them. For example, COM3 single
            // and COM5 multi-bay gives 11 entries: "COM3", then "COM5 [1]" through "COM5 [10]".
            portNames = null;
            int len = 0;
            for (int i = 0; i < foundPorts.Count; i++) {
                if (isMultiBay(foundPorts[i])) len += 10;
                else len++;
            }
            portNames = new string[len];
            int c = 0;
            for (int i = 0; i < foundPorts.Count; i++) {
                if (!isMultiBay(foundPorts[i]))
                    portNames[c++] = foundPorts[i];
                else {
                    for (int j = 0; j < 10; j++)
                        portNames[c++] = foundPorts[i] + " [" + (j + 1).ToString() + "]";
                }
            }
            return portNames;
        }

        public string[] listDevices() {
            return listDevices(false);
        }

        public bool open(int device, uint baud) {
            // Device indexes refer to the array from the last listDevices call; calling this
            // before listing leaves that array empty. A multi-bay entry "COMx [n]" is opened as
            // open(string, uint) reads it: port COMx on channel n - 1.
            return open(portNames[device], baud);
        }
        public bool open(string portName, uint baud) {
            // For "COM5 [3]" the port is COM5 and the channel is 2. A name without a suffix, or a
            // suffix that fails to parse, leaves the channel unchanged.
            string[] data = portName.Split(' ');
            if (data.Length > 1) {
                portName = data[0];
                data[1] = data[1].Replace("[", "");
                data[1] = data[1].Replace("]", "");
                try {
                    channel = (byte)(Byte.Parse(data[1]) - 1);
                }
                catch (Exception) { }
            }
            // Refreshes MultiBay for the bare port name.
            isMultiBay(portName);
            close();
            // Busy-waits 100 ms between closing and reopening, and again after opening.
            int t = Environment.TickCount;
            do { } while (Environment.TickCount - t < 100);
            try {
                baudRate = baud;
                // Channel bits are added only at 9600, whose low bits are zero: channel 2 gives
                // 9602.
                if(baud == 9600) baud |= channel;
                port = new SerialPort(portName, (int)baud);
                port.DtrEnable = true;
                port.Open();
                port.ReadTimeout = 0;
                t = Environment.TickCount;
                do { } while (Environment.TickCount - t < 100);
                return true;
            } catch (Exception) { }
            return false;
        }


        /// <summary>
        /// Reuses the current port's name and channel, and ORs the channel into any baud. It throws
        /// errorNOPORT if no port was ever created, and sets a 6000-byte read buffer before
        /// opening.
        /// </summary>
        public bool reopen(uint baud) {
            if (port == null)
                throw new errorNOPORT();
            string portName = port.PortName;
            close();
            int t = Environment.TickCount;
            do { } while (Environment.TickCount - t < 100);
            try
            {
                baudRate = baud;
                port = new SerialPort(portName, (int)baud | channel);
                port.ReadBufferSize = 6000;
                port.DtrEnable = true;
                port.Open();
                port.ReadTimeout = 0;
                t = Environment.TickCount;
                do { } while (Environment.TickCount - t < 100);
                return true;
            } catch (Exception) { }
            return false;
        }
        /// <summary>
        /// Always returns true. It clears ECHO and lowers RTS and DTR before closing. The
        /// SerialPort object is kept, so reopen can still read its name.
        /// </summary>
        public bool close() {
            if(ECHO != null) ECHO.Clear();
            if (port == null) {
                return true;
            }
            else {
                try {
                    if (port.IsOpen) {
                        port.RtsEnable = false;
                        port.DtrEnable = false;
                        port.Close();
                    }
                } catch (Exception) { }
            }
            return true;
        }

        public void Dispose() {
            close();
        }
        /// <summary>
        /// Consumes at most one byte per call. A byte that does not match the head of ECHO is still
        /// taken from the port, and the queue is left as it was.
        /// </summary>
        public void checkEcho() {
            if (ECHO == null || ECHO.Count == 0) return;
            try {
                if (port.BytesToRead > 0 && port.Read(oneByteArray, 0, 1) == 1) {
                    if (oneByteArray[0] == (byte)ECHO.Peek()) ECHO.Dequeue();
                }
            } catch (System.TimeoutException) {
            } catch (System.IO.IOException) { }
        }

        public bool putByte(byte b) {
            if ((port == null) || (!port.IsOpen))
                return false;
            // Gives a pending echo a chance to clear before the new byte is queued behind it.
            checkEcho();
            oneByteArray[0] = b;
            port.Write(oneByteArray, 0, 1);
            ECHO.Enqueue(b);
            return true;
        }

        /// <summary>
        /// Resets the read index and then reads up to 64 bytes. No data waiting, a timeout or an
        /// I/O error all leave the buffer empty.
        /// </summary>
        private void fillInBuffer() {
            inBufferNext = 0;
                try {
                    if (port.BytesToRead == 0) {
                        inBufferLength = 0;
                        return;
                    }
                    inBufferLength = (uint)port.Read(inBuffer, 0, (int)inBufferSize);
                } catch (System.TimeoutException) {
                    inBufferLength = 0;
                } catch (System.IO.IOException) {
                    inBufferLength = 0;
                }
        }
        /// <summary>
        /// Bytes already buffered are returned first; the port is read only when the buffer is used
        /// up. Returns false when nothing is available.
        /// </summary>
        public bool getByte(ref byte b) {
            if (port == null) {
                return false;
            }
            // Runs before buffering so an echoed byte can be taken off the port before it is
            // handed to the caller.
            checkEcho();
            if (inBufferNext == inBufferLength) {
                fillInBuffer();
                if (inBufferNext == inBufferLength)
                    return false;
            }
            b = inBuffer[inBufferNext++];
            return true;
        }

        public bool flush() {
            if (port == null)
                return false;
            try {
                port.DiscardOutBuffer();
                port.DiscardInBuffer();
            } catch (Exception) { }
            // Empties the local buffer and ECHO as well, so no stale byte survives.
            inBufferNext = inBufferLength = 0;
            ECHO.Clear();
            return true;
        }

        /// <summary>
        /// Sends one zero byte at a quarter of the stored rate, then restores the previous rate.
        /// For example, 115200 becomes 28800. The zero byte is also queued in ECHO by putByte.
        /// </summary>
        public bool synchronize() {
            if (port == null)
                return false;
            flush();
            int speed = port.BaudRate;
            port.BaudRate = (int)(baudRate / 4);
            if (!putByte((byte)0)) {
                // The speed, with any channel bits, is restored whether or not the byte was
                // written.
                port.BaudRate = speed;
                return false;
            } else {
                port.BaudRate = speed;
                return true;
            }
        }

        /// <summary>
        /// Drives the RTS line to the given state.
        /// </summary>
        public bool signal(bool on) {
            if (port == null)
                return false;
            port.RtsEnable = on;
            return true;
        }

        public void setChannel(byte c) {
            channel = c;
        }

        public byte getChannel() {
            return channel;
        }

        public string getSerialNumber() {
            // Names a multi-bay port with its one-based channel, the same form listDevices
            // produces; before a port is opened there is no name.
            if (port == null) return "";
            if (isMultiBay(port.PortName)) return port.PortName + " [" + (channel + 1).ToString() + "]";
            else if (MultiBay) return port.PortName + " [" + (channel + 1).ToString() + "]";
            return port.PortName;
        }

        /// <summary>
        /// Unlike getSerialNumber, this returns the bare port name without a bay suffix.
        /// </summary>
        public bool GetSerialNumber(out string s) {
            s = "";
            if (port == null)
                return false;
            try {
                s = port.PortName;
            } catch (Exception) {
                return false;
            }
            return true;
        }
    }
}
