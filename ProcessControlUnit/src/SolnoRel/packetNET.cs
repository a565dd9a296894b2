/*
 * Gives typed, named access to the payload bytes of three network packet kinds, each class
 * building on the inherited packet type tag, size and content helpers. The mission-start packet
 * has fields at fixed byte offsets that can be both written and read, while the stop-mission and
 * spot-read packets are read-only. Getters first compare the type tag with their class's own kind
 * and throw errorBADTYPE on a mismatch, and the read-only classes also throw errorFORMAT when size
 * is too small for the field. Mission-start setters never check the tag: they stamp it, so setting
 * a field also retags the packet.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Management;
using USBHID;

using PeltaVia;

namespace SolnoRel
{
    /// <summary>
    /// Packet for PRESSURE_START_MISSION
    /// </summary>
    public class packetNET_PRESSURE_START_MISSION : packet
    {
        /// <summary>
        /// Byte offsets into the content: four-byte fields at 0, 4, 10, 14, 18 and 26, two-byte
        /// fields at 8, 22, 24, 30 and 32, packed with no gaps.
        /// </summary>
        const int OFS_START = 0;
        const int OFS_PERIOD = 4;
        const int OFS_FLAGS = 8;
        const int OFS_EPOCH = 10;
        const int OFS_TIME = 14;
        const int OFS_NEXT = 18;
        const int OFS_AVERAGES1 = 22;
        const int OFS_AVERAGES2 = 24;
        public const int OFS_STOP = 26;
        public const int OFS_CHECKPERIOD = 30;
        public const int OFS_CHECKTRIGGER = 32;
        /// <summary>
        /// SIZE is the end of the last field (32 + 2); a packet of exactly 30 bytes carries
        /// everything up to stop but not the two check fields.
        /// </summary>
        public const int SIZE = 34;

        /// <summary>
        /// Create Packet of type PRESSURE_START_MISSION
        /// </summary>
        public packetNET_PRESSURE_START_MISSION()
        {
            // The constructor starts with size 0 and writes the largest uint value, 0xFFFFFFFF,
            // into the stop field, so stop holds that value until it is set.
            this.type = (ushort)packetTYPE.NET_PRESSURE_START_MISSION;
            this.size = 0;
            this.stop = 0xFFFFFFFF;
        }

        private void checkGet()
        {
            // Guards every getter of this class, because a packet of another kind gives other
            // meanings to these offsets.
            if (this.type != (ushort)packetTYPE.NET_PRESSURE_START_MISSION) throw new errorBADTYPE();
        }

        private void checkSet()
        {
            // Unlike checkGet, this never throws: assigning any field of this class overwrites the
            // type tag and turns whatever packet it was into a mission-start packet.
            this.type = (ushort)packetTYPE.NET_PRESSURE_START_MISSION;
        }

        /// <summary>
        /// Mission start time
        /// </summary>
        public uint start
        {
            get
            {
                checkGet();
                return this.contentReadUInt32(OFS_START);
            }
            set
            {
                checkSet();
                this.contentWriteUInt32(value, OFS_START);
            }
        }

        /// <summary>
        /// Sample Period
        /// </summary>
        public uint period
        {
            set
            {
                checkSet();
                this.contentWriteUInt32(value, OFS_PERIOD);
            }
            get
            {
                checkGet();
                return this.contentReadUInt32(OFS_PERIOD);
            }
        }

        /// <summary>
        /// Behavioural flags
        /// </summary>
        public UInt16 flags
        {
            set
            {
                checkSet();
                this.contentWriteUInt16(value, OFS_FLAGS);
            }
            get
            {
                checkGet();
                return this.contentReadUInt16(OFS_FLAGS);
            }
        }

        /// <summary>
        /// Time reference point
        /// </summary>
        public DateTime epoch
        {
            get
            {
                checkGet();
                // Epoch is stored as whole seconds since midnight on 1 January 2000; for example,
                // a stored 86400 reads back as 2 January 2000.
                DateTime REFERENCE = new DateTime(2000, 1, 1);
                return REFERENCE.AddSeconds(this.contentReadUInt32(OFS_EPOCH));
            }
            set
            {
                checkSet();
                DateTime REFERENCE = new DateTime(2000, 1, 1);
                // Dividing the tick difference by TicksPerSecond truncates any fraction of a
                // second. In the default unchecked context, a date before 2000 gives a negative
                // number that the uint cast wraps: one second before 2000 stores 4294967295.
                uint time = (uint)((value.Ticks - REFERENCE.Ticks) / TimeSpan.TicksPerSecond);
                this.contentWriteUInt32(time, OFS_EPOCH);
            }
        }

        /// <summary>
        /// Time, in seconds, from the reference time
        /// </summary>
        public uint time
        {
            set
            {
                checkSet();
                this.contentWriteUInt32(value, OFS_TIME);
            }
            get
            {
                checkGet();
                return this.contentReadUInt32(OFS_TIME);
            }
        }

        /// <summary>
        /// Next time, in seconds, from the reference time
        /// </summary>
        public uint next
        {
            set
            {
                checkSet();
                this.contentWriteUInt32(value, OFS_NEXT);
            }
            get
            {
                checkGet();
                return this.contentReadUInt32(OFS_NEXT);
            }
        }
        /// <summary>
        /// Averages 1
        /// </summary>
        public UInt16 averages1
        {
            set
            {
                checkSet();
                this.contentWriteUInt16(value, OFS_AVERAGES1);
            }
            get
            {
                checkGet();
                return this.contentReadUInt16(OFS_AVERAGES1);
            }
        }

        /// <summary>
        /// Averages 2
        /// </summary>
        public UInt16 averages2
        {
            set
            {
                checkSet();
                this.contentWriteUInt16(value, OFS_AVERAGES2);
            }
            get
            {
                checkGet();
                return this.contentReadUInt16(OFS_AVERAGES2);
            }
        }

        /// <summary>
        /// Mission stop time, in seconds, from the reference time
        /// </summary>
        public uint stop
        {
            set
            {
                checkSet();
                this.contentWriteUInt32(value, OFS_STOP);
            }
            get
            {
                checkGet();
                return this.contentReadUInt32(OFS_STOP);
            }
        }

        /// <summary>
        /// Check period
        /// </summary>
        public UInt16 checkPeriod
        {
            set
            {
                checkSet();
                this.contentWriteUInt16(value, OFS_CHECKPERIOD);
            }
            get
            {
                checkGet();
                // Only a packet whose size is exactly SIZE has this field; any other size, shorter
                // or longer, reads as 0 instead of throwing, while the other getters of this class
                // do no size check.
                if (this.size != SIZE) return 0;
                else return this.contentReadUInt16(OFS_CHECKPERIOD);
            }
        }

        /// <summary>
        /// Check trigger
        /// </summary>
        public UInt16 checkTrigger
        {
            set
            {
                checkSet();
                this.contentWriteUInt16(value, OFS_CHECKTRIGGER);
            }
            get
            {
                checkGet();
                // Same size rule as checkPeriod: any size other than exactly 34 bytes reads as 0.
                if (this.size != SIZE) return 0;
                else return this.contentReadUInt16(OFS_CHECKTRIGGER);
            }
        }


    }

    /// <summary>
    /// Stop-mission packet with one read-only two-byte flags field at offset 0.
    /// </summary>
    public class packetNET_STOP_MISSION : packet
    {
        const int OFS_FLAGS = 0;
        const int SIZE = 2;
        public packetNET_STOP_MISSION()
        {
            this.type = (ushort)packetTYPE.NET_STOP_MISSION;
            this.size = 0;
        }
        public UInt16 flags
        {
            get
            {
                if (this.type != (ushort)packetTYPE.NET_STOP_MISSION) throw new errorBADTYPE();
                // Size must be at least 2 so the two-byte read at offset 0 stays inside the
                // content; longer packets are accepted.
                if (this.size < SIZE) throw new errorFORMAT();
                return this.contentReadUInt16(OFS_FLAGS);
            }
        }

    }

    /// <summary>
    /// Packet for an instant read
    /// </summary>
    public class packetNET_SPOT_READ : packet
    {
        /// <summary>
        /// Two error/value pairs of two bytes each: pair 1 fills bytes 0 to 3 (SIZE1) and pair 2
        /// fills bytes 4 to 7 (SIZE2).
        /// </summary>
        const int OFS_ERROR1 = 0;
        const int OFS_VALUE1 = 2;
        const int OFS_ERROR2 = 4;
        const int OFS_VALUE2 = 6;
        const int SIZE1 = 4;
        const int SIZE2 = 8;
        /// <summary>
        /// Construct Packet of type SPOT_READ
        /// </summary>
        public packetNET_SPOT_READ()
        {
            this.type = (ushort)packetTYPE.NET_INSTANT_READ;
            this.size = 0;
        }

        /// <summary>
        /// Error Code 1
        /// </summary>
        public UInt16 error1
        {
            get
            {
                checkGet1();
                return this.contentReadUInt16(OFS_ERROR1);
            }
        }

        /// <summary>
        /// Value 1
        /// </summary>
        public UInt16 value1
        {
            get
            {
                checkGet1();
                return this.contentReadUInt16(OFS_VALUE1);
            }
        }

        /// <summary>
        /// Error Code 2
        /// </summary>
        public UInt16 error2
        {
            get
            {
                checkGet2();
                return this.contentReadUInt16(OFS_ERROR2);
            }
        }

        /// <summary>
        /// Value 2
        /// </summary>
        public UInt16 value2
        {
            get
            {
                checkGet2();
                return this.contentReadUInt16(OFS_VALUE2);
            }
        }

        /// <summary>
        /// Pair 1 needs a size of at least 4, so a 4-byte packet answers error1 and value1 but
        /// throws errorFORMAT for the second pair.
        /// </summary>
        private void checkGet1()
        {
            if (this.type != (ushort)packetTYPE.NET_INSTANT_READ) throw new errorBADTYPE();
            if (this.size < SIZE1) throw new errorFORMAT();
        }

        /// <summary>
        /// Both error2 and value2 require all 8 bytes, so a 6-byte packet throws errorFORMAT for
        /// error2 too, even though bytes 4 and 5 are present.
        /// </summary>
        private void checkGet2()
        {
            if (this.type != (ushort)packetTYPE.NET_INSTANT_READ) throw new errorBADTYPE();
            if (this.size < SIZE2) throw new errorFORMAT();
        }


    }


}
