// Stand-ins for the USB devices of the plant, answering FileIO's stand-in: the USB disk interface
// with one docked SterilDisk logger, the radio receiver and the C420 pressure reader. A device is
// plugged in while its input file is in the devices folder: stubs/devices (copied beside the
// program as devices/), or the folder that the PCU_DEVICES environment setting names.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace FILEIO
{
    public abstract class SimulatedDevice
    {
        public const ushort REPORT = 65;
        public static readonly List<SimulatedDevice> All = new List<SimulatedDevice> { new SimulatedDiskInterface(), new SimulatedReceiver(), new SimulatedC420() };

        public string Path;
        public ushort VendorID = 0x04D8;
        public ushort ProductID;
        public string Manufacturer = "Stand-in";
        public string Product;
        public string Serial;
        protected string InputFile;
        protected Queue<byte[]> replies = new Queue<byte[]>();

        public static string Folder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("PCU_DEVICES");
                return string.IsNullOrEmpty(folder) ? System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "devices") : folder;
            }
        }

        public bool Plugged { get { return File.Exists(System.IO.Path.Combine(Folder, InputFile)); } }

        /// <summary>
        /// The input file's lines without comments, each split at blanks.
        /// </summary>
        protected List<string[]> Input()
        {
            List<string[]> lines = new List<string[]>();
            foreach (string line in File.ReadAllLines(System.IO.Path.Combine(Folder, InputFile)))
            {
                string text = line.Split('#')[0].Trim();
                if (text.Length > 0)
                    lines.Add(text.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries));
            }
            return lines;
        }

        protected static double Number(string s)
        {
            return s.StartsWith("0x") ? Convert.ToUInt32(s, 16) : double.Parse(s, CultureInfo.InvariantCulture);
        }

        protected static uint Seconds2000(string date)
        {
            return (uint)(DateTime.ParseExact(date, "yyyy-MM-dd", CultureInfo.InvariantCulture) - new DateTime(2000, 1, 1)).TotalSeconds;
        }

        /// <summary>
        /// Queues bytes as reports of the report ID 0, a count n and n bytes.
        /// </summary>
        protected void Send(List<byte> stream)
        {
            lock (replies)
                for (int sent = 0; sent < stream.Count; sent += 63)
                {
                    byte[] report = new byte[REPORT];
                    report[1] = (byte)Math.Min(63, stream.Count - sent);
                    stream.CopyTo(sent, report, 2, report[1]);
                    replies.Enqueue(report);
                }
        }

        public abstract void Write(byte[] report);

        public virtual byte[] Read()
        {
            lock (replies)
                return replies.Count > 0 ? replies.Dequeue() : null;
        }
    }

    /// <summary>
    /// The USB disk interface and its docked logger. The logger speaks the frame of
    /// SolnoRel.communication and keeps its E2ROM and mission while the run lasts. Input file
    /// diskinterface.txt: serial, model, version, address, expiry, calibration (the ten E2ROM
    /// coefficients), battery (raw), live (counts of a spot read) and recorded (counts logged).
    /// </summary>
    public class SimulatedDiskInterface : SimulatedDevice
    {
        List<byte> received = new List<byte>();
        byte[] e2rom;
        byte[] mission = new byte[32];
        byte[] flash;
        uint serial, totalAcq;
        ushort model, version, battery;

        public SimulatedDiskInterface()
        {
            Path = "stand-in:diskinterface";
            ProductID = 0x000B;
            Product = "DiskInterface USB";
            Serial = "DI0001";
            InputFile = "diskinterface.txt";
        }

        public ushort MissionFlags { get { return BitConverter.ToUInt16(mission, 8); } }
        public uint MissionPeriod { get { return BitConverter.ToUInt32(mission, 4); } }

        void Load()
        {
            e2rom = new byte[1024];
            for (int i = 0; i < e2rom.Length; i++)
                e2rom[i] = 0xFF;
            flash = new byte[65536];
            for (int i = 0; i < flash.Length; i++)
                flash[i] = 0xFF;
            foreach (string[] line in Input())
                switch (line[0])
                {
                    case "serial": serial = (uint)Number(line[1]); BitConverter.GetBytes(serial).CopyTo(e2rom, 0); break;
                    case "model": model = (ushort)Number(line[1]); break;
                    case "version": version = (ushort)Number(line[1]); break;
                    case "battery": battery = (ushort)Number(line[1]); break;
                    case "address": BitConverter.GetBytes((ushort)Number(line[1])).CopyTo(e2rom, 512); break;
                    case "expiry": BitConverter.GetBytes(Seconds2000(line[1])).CopyTo(e2rom, 48); break;
                    case "calibration":
                        for (int i = 1; i < line.Length; i++)
                            BitConverter.GetBytes((float)Number(line[i])).CopyTo(e2rom, 4 * i);
                        break;
                    case "recorded":
                        for (int i = 1; i < line.Length; i++)
                            BitConverter.GetBytes((ushort)Number(line[i])).CopyTo(flash, 2 * totalAcq++);
                        break;
                }
        }

        ushort Live()
        {
            foreach (string[] line in Input())
                if (line[0] == "live")
                    return (ushort)Number(line[1]);
            return 0;
        }

        public override void Write(byte[] report)
        {
            lock (received)
            {
                for (int i = 0; i < report[1]; i++)
                    received.Add(report[2 + i]);
                while (received.Count >= 7 && received.Count >= 7 + (received[5] | received[6] << 8))
                {
                    int size = received[5] | received[6] << 8;
                    byte[] frame = received.GetRange(0, 7 + size).ToArray();
                    received.RemoveRange(0, 7 + size);
                    Answer(frame);
                }
            }
        }

        /// <summary>
        /// Answers one request frame: address, type, sequence, size and content.
        /// </summary>
        void Answer(byte[] frame)
        {
            if (e2rom == null)
                Load();
            ushort type = BitConverter.ToUInt16(frame, 1);
            ushort sequence = BitConverter.ToUInt16(frame, 3);
            int size = frame.Length - 7;
            List<byte> content = new List<byte>();
            switch (type)
            {
                case 1:     // connect: command, model, version, epoch, time, sizes, totalAcq, serial, description
                    content.AddRange(new ArraySegment<byte>(frame, 7, 2));
                    content.AddRange(BitConverter.GetBytes(model));
                    content.AddRange(BitConverter.GetBytes(version));
                    content.AddRange(BitConverter.GetBytes((uint)(DateTime.Now - new DateTime(2000, 1, 1)).TotalSeconds));
                    content.AddRange(BitConverter.GetBytes(0u));
                    content.AddRange(BitConverter.GetBytes((uint)flash.Length));
                    content.AddRange(BitConverter.GetBytes((uint)e2rom.Length));
                    content.AddRange(BitConverter.GetBytes(totalAcq));
                    content.AddRange(BitConverter.GetBytes(serial));
                    content.AddRange(new byte[16]);
                    break;
                case 16:    // read a 256-byte E2ROM block
                    content.AddRange(new ArraySegment<byte>(e2rom, sequence * 256 % e2rom.Length, 256));
                    break;
                case 17:    // write a 64-byte E2ROM block
                    Array.Copy(frame, 7, e2rom, sequence * 64 % e2rom.Length, Math.Min(size, 64));
                    break;
                case 32:    // read a 255-byte flash block
                    content.AddRange(new ArraySegment<byte>(flash, Math.Min(sequence * 255, flash.Length - 255), 255));
                    break;
                case 48:    // size 0 reads the mission, a record starts it
                    if (size > 0)
                    {
                        Array.Copy(frame, 7, mission, 0, Math.Min(size, mission.Length));
                        BitConverter.GetBytes((ushort)(MissionFlags | 0x8000)).CopyTo(mission, 8);
                    }
                    content.AddRange(mission);
                    break;
                case 49:    // stop: the flags
                    BitConverter.GetBytes((ushort)(MissionFlags | 0x4000)).CopyTo(mission, 8);
                    content.AddRange(BitConverter.GetBytes(MissionFlags));
                    break;
                case 64:    // spot read: error, counts
                    content.AddRange(BitConverter.GetBytes((ushort)0));
                    content.AddRange(BitConverter.GetBytes(Live()));
                    break;
                case 186:   // battery
                    content.AddRange(BitConverter.GetBytes(battery));
                    break;
            }
            List<byte> reply = new List<byte> { 1 };
            reply.AddRange(BitConverter.GetBytes(type));
            reply.AddRange(BitConverter.GetBytes(sequence));
            reply.AddRange(BitConverter.GetBytes((ushort)content.Count));
            reply.AddRange(content);
            Send(reply);
        }
    }

    /// <summary>
    /// The radio receiver: once a second it sends the radio packets of the loggers in
    /// receiver.txt (serial, radio address, calibration expiry, temperature in °C or E and an
    /// error code), in the stream format of ProcessControlUnit.Receiver, and prints each LED
    /// change it is told.
    /// </summary>
    public class SimulatedReceiver : SimulatedDevice
    {
        DateTime last = DateTime.MinValue;

        public SimulatedReceiver()
        {
            Path = "stand-in:receiver";
            ProductID = 0xFDFB;
            Product = "Radio Receiver";
            Serial = "RR0001";
            InputFile = "receiver.txt";
        }

        public override void Write(byte[] report)
        {
            if (report[1] == 'L')
                Console.WriteLine("Receiver LED " + report[2]);
        }

        public override byte[] Read()
        {
            if ((DateTime.Now - last).TotalSeconds >= 1 && Plugged)
            {
                last = DateTime.Now;
                List<byte> stream = new List<byte>();
                foreach (string[] line in Input())
                {
                    byte[] data = new byte[23];
                    if (line[3].StartsWith("E"))
                    {
                        data[2] = 1;
                        BitConverter.GetBytes(uint.Parse(line[3].Substring(1))).CopyTo(data, 14);
                    }
                    else
                    {
                        data[3] = 23;
                        BitConverter.GetBytes((float)(Number(line[3]) + 273.15)).CopyTo(data, 19);
                    }
                    stream.Add((byte)(13 + data.Length));
                    stream.AddRange(new byte[] { 0, 2, 0 });
                    stream.AddRange(BitConverter.GetBytes((ushort)Number(line[1])));
                    stream.AddRange(BitConverter.GetBytes((uint)Number(line[0])));
                    stream.AddRange(BitConverter.GetBytes(Seconds2000(line[2])));
                    stream.AddRange(data);
                }
                Send(stream);
            }
            return base.Read();
        }
    }

    /// <summary>
    /// The C420 pressure reader: answers ID with its name, VALUES with the counts of the channel
    /// asked for (c420.txt: channel and counts), and FLASH_READ, FLASH_ERASE and FLASH_WRITE on a
    /// 1536-byte calibration store, loaded from the calibration lines of c420.txt (channel, m, q,
    /// a, b, c, d) and kept while the run lasts.
    /// </summary>
    public class SimulatedC420 : SimulatedDevice
    {
        byte[] store;

        public SimulatedC420()
        {
            Path = "stand-in:c420";
            ProductID = 0x0040;
            Product = "C420";
            Serial = "C4200001";
            InputFile = "c420.txt";
        }

        /// <summary>
        /// Requests and replies are the report ID 0, the message type, then its data.
        /// </summary>
        public override void Write(byte[] report)
        {
            if (store == null)
            {
                store = new byte[1536];
                foreach (string[] line in Input())
                    if (line[0] == "calibration")
                        for (int i = 2; i < line.Length; i++)
                            BitConverter.GetBytes((float)Number(line[i])).CopyTo(store, 24 * ((int)Number(line[1]) - 1) + 4 * (i - 2));
            }
            byte[] reply = new byte[REPORT];
            reply[1] = report[1];
            byte[] data = new byte[REPORT - 2];
            Array.Copy(report, 2, data, 0, data.Length);
            switch (report[1])
            {
                case ProcessControlUnit.C420_MESSAGE.TYPE_ID:
                    System.Text.Encoding.ASCII.GetBytes(Product).CopyTo(reply, 2);
                    break;
                case ProcessControlUnit.C420_MESSAGE.TYPE_VALUES:
                    foreach (string[] line in Input())
                        if (line[0] == data[2].ToString())
                            BitConverter.GetBytes((int)Number(line[1])).CopyTo(reply, 3);
                    break;
                case ProcessControlUnit.C420_MESSAGE.TYPE_FLASH_READ:
                    reply[2] = (byte)'R';
                    reply[3] = (byte)'D';
                    reply[8] = data[6];
                    Array.Copy(store, data[6] * 48 % store.Length, reply, 9, 48);
                    break;
                case ProcessControlUnit.C420_MESSAGE.TYPE_FLASH_ERASE:
                    for (int i = 0; i < store.Length; i++)
                        store[i] = 0xFF;
                    reply[2] = (byte)'O';
                    reply[3] = (byte)'K';
                    break;
                case ProcessControlUnit.C420_MESSAGE.TYPE_FLASH_WRITE:
                    Array.Copy(data, 7, store, data[6] * 48 % store.Length, 48);
                    reply[2] = (byte)'O';
                    reply[3] = (byte)'K';
                    break;
            }
            lock (replies)
                replies.Enqueue(reply);
        }
    }
}
