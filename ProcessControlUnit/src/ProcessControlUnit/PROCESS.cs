using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace ProcessControlUnit
{
    /// <summary>
    /// One process: the settings of the Start dialog and the readings of its run, with the
    /// lethality (F0 or PU, in minutes) summed over the temperatures.
    /// </summary>
    public class PROCESS
    {
        public string Name = "";
        public string Operator = "";
        public string BatchNumber = "";
        public double NominalTemperature = double.NaN;
        public string ValidationProgram = "";
        public string ReportNumber = "";
        public string ProductCode = "";
        public string Notes = "";
        [XmlIgnore]
        public TimeSpan Rate;
        [XmlIgnore]
        public TimeSpan MaximumDuration;
        public double N = 121.11;
        public double Z = 10;
        public double Cutoff = 110;
        public double Minimum = 40;
        public double Target = 10;
        public double PreTarget = 10;

        public DateTime Started = DateTime.MinValue;
        public DateTime Stopped = DateTime.MinValue;
        public double F0;
        public List<TREAD> Temperatures = new List<TREAD>();
        public List<PREAD> Pressures = new List<PREAD>();
        public TREAD TMax;
        public TREAD TMin;
        public PREAD PMax;
        public PREAD PMin;
        public uint SenderSerial;
        public ushort SenderRadioNode;
        public DateTime SenderExpiry;
        public string ExportPath = "";

        /// <summary>
        /// Rate and MaximumDuration as XmlSerializer can write them.
        /// </summary>
        public long RateTicks { get { return Rate.Ticks; } set { Rate = new TimeSpan(value); } }
        public long MaximumDurationTicks { get { return MaximumDuration.Ticks; } set { MaximumDuration = new TimeSpan(value); } }

        public void Start()
        {
            Temperatures = new List<TREAD>();
            Pressures = new List<PREAD>();
            F0 = 0;
            TMax = TMin = null;
            PMax = PMin = null;
            Started = DateTime.Now;
            Stopped = DateTime.MinValue;
        }

        public void Stop()
        {
            Stopped = DateTime.Now;
        }

        /// <summary>
        /// Refuses (null) a reading below Minimum. Otherwise the reading takes its place in time,
        /// and the lethality from there on is summed again: each reading above Cutoff adds the
        /// minutes since the previous one times 10^((T - N) / Z).
        /// </summary>
        public TREAD AddTemperature(DateTime when, float temperature, uint serial, DateTime expiry, ushort id)
        {
            if (temperature < Minimum)
                return null;
            TREAD read = new TREAD(when, temperature, 0);
            int index = Temperatures.FindLastIndex(t => t.When <= when) + 1;
            Temperatures.Insert(index, read);
            for (int i = index; i < Temperatures.Count; i++)
            {
                TREAD t = Temperatures[i];
                t.F0 = i == 0 ? 0 : Temperatures[i - 1].F0;
                if (i > 0 && t.Temperature > Cutoff)
                    t.F0 += (t.When - Temperatures[i - 1].When).TotalMinutes * Math.Pow(10, (t.Temperature - N) / Z);
            }
            F0 = Temperatures[Temperatures.Count - 1].F0;
            if (TMax == null || read.Temperature > TMax.Temperature)
                TMax = read;
            if (TMin == null || read.Temperature < TMin.Temperature)
                TMin = read;
            SenderSerial = serial;
            SenderExpiry = expiry;
            SenderRadioNode = id;
            return read;
        }

        public PREAD AddPressure(PREAD p)
        {
            Pressures.Add(p);
            if (PMax == null || p.pressure > PMax.pressure)
                PMax = p;
            if (PMin == null || p.pressure < PMin.pressure)
                PMin = p;
            return p;
        }

        bool Write(string file)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                using (StreamWriter writer = new StreamWriter(file))
                    new XmlSerializer(typeof(PROCESS)).Serialize(writer, this);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Writes LastProcess.xml, which the unit loads at start, and an archive copy named from
        /// the process name and start time.
        /// </summary>
        public bool Save(string folder)
        {
            return Backup(folder) & Write(Path.Combine(folder, Name + "-" + Started.ToString("yyyyMMddHHmmss") + ".xml"));
        }

        public bool Backup(string folder)
        {
            return Write(Path.Combine(folder, "LastProcess.xml"));
        }

        /// <summary>
        /// Null for a missing or unreadable file.
        /// </summary>
        public static PROCESS Load(string file)
        {
            try
            {
                using (StreamReader reader = new StreamReader(file))
                    return (PROCESS)new XmlSerializer(typeof(PROCESS)).Deserialize(reader);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    /// <summary>
    /// A temperature reading in °C and the lethality summed up to it; the grid and the export
    /// take their columns from the three properties.
    /// </summary>
    public class TREAD
    {
        public DateTime When { get; set; }
        public double Temperature { get; set; }
        public double F0 { get; set; }

        public TREAD() { }

        public TREAD(DateTime When, double Temperature, double F0)
        {
            this.When = When;
            this.Temperature = Temperature;
            this.F0 = F0;
        }

        public override string ToString()
        {
            return When.ToLongTimeString() + " " + Temperature.ToString("##0.00 °C");
        }
    }

    /// <summary>
    /// A pressure reading in bar; When and Pressure are the grid's columns.
    /// </summary>
    public class PREAD
    {
        public DateTime when;
        public double pressure;

        public PREAD() { }

        public PREAD(DateTime when, double pressure)
        {
            this.when = when;
            this.pressure = pressure;
        }

        [XmlIgnore]
        public DateTime When { get { return when; } }
        [XmlIgnore]
        public double Pressure { get { return pressure; } }
    }

    /// <summary>
    /// A lethality in minutes as minutes and seconds, "MM:SS".
    /// </summary>
    public class F0Helper
    {
        public double F0;
        public int Minutes;
        public int Seconds;

        public F0Helper(double F0)
        {
            this.F0 = F0;
            int seconds = (int)Math.Round(F0 * 60);
            Minutes = seconds / 60;
            Seconds = seconds % 60;
        }

        public F0Helper(int minutes, int seconds)
        {
            F0 = minutes + seconds / 60.0;
            Minutes = minutes;
            Seconds = seconds;
        }

        public override string ToString()
        {
            return Minutes.ToString("00") + ":" + Seconds.ToString("00");
        }
    }

    /// <summary>
    /// The unit's settings, saved as setup.xml in its folder.
    /// </summary>
    public class PCUSetup
    {
        public string Identity = "";
        public bool StartDevices;
        public bool RecordData;
        public bool StopDevices;
        public bool DownloadRecordedData;
        public bool ReadPressure;
        public int PressureRate;
        public int PressureChannel;
        public bool PrintReportAfterStop;
        public string ReceiverHID = "";
        public Receiver.PAIRING ReceiverPairing;
        public List<UInt16> ReceiverPaired = new List<UInt16>();
    }
}
