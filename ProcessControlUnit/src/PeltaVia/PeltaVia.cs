/*
 * Defines the abstract base for a device reached over a communication link, with a static factory
 * that probes the device and chooses a concrete subclass. Subclasses supply the link, EEPROM
 * access, count/Celsius conversion, download and mission control. The base class derives the
 * device type from decimal digits of the serial number and from bit flags in model, and builds
 * display names and a text label. The factory does not call setCommunication on the object it
 * returns, so the caller must do so before using the link.
 */
using SolnoRel;
using System;

namespace PeltaVia
{
    public abstract class PeltaVia
    {
        /// <summary>
        /// Progress sink stored by setProgress; it stays null until that is called.
        /// </summary>
        protected VelvirexProgress progress;
        /// <summary>
        /// Single-bit masks; FLOAT_COUNT is tested against model in isFloat.
        /// </summary>
        protected const ushort BATTERY_MEASURE = 0x0100;
        protected const ushort HI_SPEED = 0x0200;
        public const UInt16 FLOAT_COUNT = 0x0400;
        protected UInt16 model;
        public UInt32 serial;
        public PeltaViaType type;
        public double BatteryLevel;
        public bool can_start_manually;
        /// <summary>
        /// ToString reads this, so it must be set before ToString is called.
        /// </summary>
        public VelvirexMission currentMission;

        public abstract void setCommunication(communication communication);
        /// <summary>
        /// Sends a connect packet with command DISCONNECT and waits up to 1000 for the reply. A
        /// communication error gives null instead of an exception, so callers must check for null.
        /// </summary>
        public static PeltaVia GetPeltaVia(communication communication)
        {
            packetNET_CONNECT packetTx = new packetNET_CONNECT();
            packetNET_CONNECT packetRx = new packetNET_CONNECT();
            packetTx.command = packetNET_CONNECT.NET_CONNECT_DISCONNECT;
            try
            {
                // Only the library's error type is caught here; any other exception still reaches
                // the caller.
                communication.exchangePacket(packetTx, packetRx, 1000);

            }
            catch (error er)
            {
                return null;
            }

            // Only the low nibble of the reply's model picks the class: 0x0417 gives 7 and
            // PressureDisk05Device, 0x0032 gives 2 and PressureDiskDevice, and every other value
            // gives SterilDiskDevice.
            switch (packetRx.model & 0x0f)
            {
                case 7: return new PressureDisk05Device();
                case 2: return new PressureDiskDevice();
                default:
                    return new SterilDiskDevice();

            }
        }
        public PeltaVia()
        {
            // A new device cannot be started manually until a subclass or caller sets this flag.
            this.can_start_manually = false;
        }

        /// <summary>
        /// Maps a type to its display label; any value with no case, such as UNDEFINED, falls to
        /// the default.
        /// </summary>
        private string Name(PeltaViaType T)
        {
            switch (T)
            {
                case PeltaViaType.TEMPSTICKRADIO: return "TempStickRadio";
                case PeltaViaType.STERILDISK: return "SterilDisk";
                case PeltaViaType.STERILCYLRADIO: return "SterilCylRadio";
                case PeltaViaType.STERILCYL: return "SterilCyl";
                case PeltaViaType.PT10000DISK: return "Pt10000Disk";
                case PeltaViaType.PASTEURDISK: return "PasteurDisk";
                case PeltaViaType.PASTEURCYLRADIO: return "PasteurCylRadio";
                case PeltaViaType.PASTEURCYL: return "PasteurCyl";
                case PeltaViaType.PT10000CYL: return "Pt10000Cyl";
                case PeltaViaType.IT: return "IT";
                case PeltaViaType.PASTEURCYLJUMBO: return "PasteurCyl Jumbo";
                case PeltaViaType.HUMIDISK: return "HumiDisk";
                case PeltaViaType.STERILCYLJUMBO: return "SterilCyl Jumbo";
                case PeltaViaType.STERILDISKJUMBO: return "SterilDisk Jumbo";
                case PeltaViaType.PASTEURDISKJUMBO: return "PasteurDisk Jumbo";
                case PeltaViaType.PRESSUREDISK: return "PressureDisk";
                case PeltaViaType.S_MICRO: return "S-Micro";
                case PeltaViaType.P_MICRO: return "P-Micro";
                case PeltaViaType.S_MICRO_L: return "S-Micro L";
                case PeltaViaType.P_MICRO_L: return "P-Micro L";
                case PeltaViaType.S_MICRO_XL: return "S-Micro XL";
                case PeltaViaType.P_MICRO_XL: return "P-Micro XL";
                case PeltaViaType.PT10000MICRO: return "Pt10000Micro";
                case PeltaViaType.STERILDISKJUMBOFLOAT: return "SD Jumbo ER";
                case PeltaViaType.PRESSUREDISK05: return "PressureDisk 05";
                default: return "";
            }
        }

        /// <summary>
        /// Uses the type field, so the result depends on what was last assigned to it.
        /// </summary>
        public string Name()
        {
            return Name(this.type);
        }

        public abstract DateTime E2Expiry { get; set; }
        public abstract UInt16 E2address { get; set; }
        public abstract void SetE2NoteByte(byte[] B);
        public abstract byte[] GetE2NoteByte();
        public abstract UInt32 TotalAcq { get; }

        /// <summary>
        /// The count overloads and celsiusToCounts convert between raw sensor counts and degrees
        /// Celsius; each subclass supplies its own scale.
        /// </summary>
        public abstract float countsToCelsius(ushort counts);

        public abstract float countsToCelsius(float counts);

        public abstract double celsiusToCounts(double celsius);

        public abstract double tickLength(double t);

        public abstract void writeE2Rom2();

        public override string ToString()
        {

            // The serial is zero-padded to ten digits, so 1234 prints as 0000001234, followed by
            // the mission start computed as epoch plus start seconds.
            return this.serial.ToString("0000000000") + " - " +
                this.currentMission.epoch.AddSeconds(this.currentMission.start).ToString();
        }

        /// <summary>
        /// True when any bit of mask 0xf100 is set in model: 0x1000 or 0x0100 gives true, while
        /// 0x0600 gives false.
        /// </summary>
        public bool IsQuarzed { get { return !((model & 0xf100) == 0); } }

        public abstract bool GetBatteryLevel();

        public void setProgress(VelvirexProgress progress)
        {
            this.progress = progress;
        }

        public abstract void Disconnect();
        public abstract bool Check();
        public abstract int fastconnect();
        public abstract bool download(bool all);
        public abstract bool getCurrentRead(VelvirexRead read);
        public abstract void startMission(VelvirexMission mission);
        public abstract VelvirexMission getMission();
        public abstract ushort stopMission();

        public abstract VelvirexRead getLoggedReading(ushort n);
        public abstract VelvirexRead getReadObject();
        public abstract VelvirexMission getMissionObject();

        public abstract bool isPT();

 
        /// <summary>
        /// Reads single decimal digits of the serial: D is the billions digit, M the
        /// hundred-millions digit, U the hundred-thousands digit and C the ten-thousands digit. For
        /// 1400012345, D=1, M=4, U=0 and C=1, which gives S_MICRO_L. M selects the family and D
        /// mostly selects the variant.
        /// </summary>
        public PeltaViaType TypeFromSerial(UInt32 s)
        {
            byte D = (byte)(s / 1000000000);
            byte M = (byte)((s % 1000000000) / 100000000);
            byte U = (byte)((s % 1000000) / 100000);
            byte C = (byte)((s % 100000) / 10000);
            switch (M)
            {
                // For M of 0, 1 or 2, a D outside the listed cases falls back to the Steril
                // variant.
                case 0:
                    switch (D)
                    {
                        case 1: return PeltaViaType.STERILDISK;
                        case 2: return PeltaViaType.PASTEURDISK;
                        case 3: return PeltaViaType.PT10000DISK;
                        default:
                            return PeltaViaType.STERILDISK;
                    }
                case 1:
                    switch (D)
                    {
                        case 1: return PeltaViaType.STERILCYL;
                        case 2: return PeltaViaType.PASTEURCYL;
                        case 3: return PeltaViaType.PT10000CYL;
                        default: return PeltaViaType.STERILCYL;
                    }
                case 2:
                    switch (D)
                    {
                        case 1: return PeltaViaType.STERILCYLRADIO;
                        case 2: return PeltaViaType.PASTEURCYLRADIO;
                        default: return PeltaViaType.STERILCYLRADIO;
                    }
                case 3:
                    return PeltaViaType.TEMPSTICKRADIO;
                case 4:
                    switch (D)
                    {
                        case 1:
                            switch (C)
                            {
                                case 0: return PeltaViaType.S_MICRO;
                                case 1: return PeltaViaType.S_MICRO_L;
                                case 2: return PeltaViaType.S_MICRO_XL;
                            }
                            // A C above 2 leaves the inner switch and reaches the S_MICRO fallback
                            // below.
                            break;
                        case 2:
                            switch (C)
                            {
                                case 0: return PeltaViaType.P_MICRO;
                                case 1: return PeltaViaType.P_MICRO_L;
                                case 2: return PeltaViaType.P_MICRO_XL;
                            }
                            break;
                        case 3:
                            return PeltaViaType.PT10000MICRO;
                    }
                    return PeltaViaType.S_MICRO; // or whatever micro is not 100% correct but at least we do not crash
                case 5:
                    // Here the whole low byte of model must equal 7, unlike GetPeltaVia, which
                    // tests only the low nibble; model must be set before this call for the result
                    // to be right.
                    if ((this.model & 0xff) == 7) return PeltaViaType.PRESSUREDISK05;
                    return PeltaViaType.PRESSUREDISK;

                case 6: return PeltaViaType.IT;
                case 7: return PeltaViaType.HUMIDISK;
                // For M of 8 or 9, an unlisted D falls back to the Pasteur variant rather than
                // Steril.
                case 8:
                    switch (D)
                    {
                        case 1: return PeltaViaType.STERILCYLJUMBO;
                        case 2: return PeltaViaType.PASTEURCYLJUMBO;
                        default: return PeltaViaType.PASTEURCYLJUMBO;
                    }
                case 9:
                    // A hundred-thousands digit of 1 takes precedence over D, so 1900100000 yields
                    // STERILDISKJUMBOFLOAT.
                    if (U==1) return PeltaViaType.STERILDISKJUMBOFLOAT;
                    switch (D)
                    {
                        case 1: return PeltaViaType.STERILDISKJUMBO;
                        case 2: return PeltaViaType.PASTEURDISKJUMBO;
                        default: return PeltaViaType.PASTEURDISKJUMBO;
                    }
            }
            return PeltaViaType.UNDEFINED;
        }

        public bool isFloat()
        {
            // Both sides equal 0x0400 only when that bit is set, so 0x0407 gives true and 0x0307
            // gives false.
            return ((this.model & FLOAT_COUNT) == FLOAT_COUNT);
        }
    }

}
