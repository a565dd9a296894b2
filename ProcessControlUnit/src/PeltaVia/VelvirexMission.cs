/*
 * Define the settings record for a data-logging mission and a container for readings.
 * VelvirexMission holds start, period, stop and timing values, a UInt16 bit mask built from the
 * ACQ_FLAG_* constants, and can_* capability switches. The subclasses add only a second averaging
 * count. VelvirexRead pairs one error word with each value word.
 */
using System;

namespace PeltaVia
{
    public abstract class VelvirexMission
    {
        /// <summary>
        /// Each constant is one distinct bit, so they can be combined with | into flags and tested
        /// with &amp;, e.g. (flags &amp; ACQ_FLAG_RADIO) != 0.
        /// </summary>
        public const ushort ACQ_FLAG_STARTED = 0x8000;
        public const ushort ACQ_FLAG_STOPPED = 0x4000;
        public const ushort ACQ_FLAG_MEMFULL = 0x2000;
        public const ushort ACQ_FLAG_MARKBIT = 0x0800;
        public const ushort ACQ_FLAG_RADIO = 0x0400;
        public const ushort ACQ_FLAG_ONLY_RADIO = 0x0200;
        public const ushort ACQ_FLAG_START_ABOVE = 0x0100;
        public const ushort ACQ_FLAG_START_BELOW = 0x0080;

        public UInt32 start;
        public UInt32 period;
        public UInt16 flags;

        public DateTime epoch;
        public UInt32 time;
        public UInt32 next;

        public UInt16 averages1;

        public bool can_averages;
        public bool can_stop;
        public bool can_trigger;
        public bool can_start_manually;

        public UInt32 stop;
        public UInt16 checkPeriod;
        public UInt16 checkTrigger;

        /// <summary>
        /// Every can_* switch starts false and none of the shown subclasses changes it. stop starts
        /// at UInt32.MaxValue, the largest possible value, and epoch takes the local clock at
        /// construction.
        /// </summary>
        public VelvirexMission()
        {
            start = 0;
            period = 0;
            flags = 0;
            epoch = DateTime.Now;
            time = 0;
            next = 0;
            averages1 = 3;
            stop = UInt32.MaxValue;
            checkPeriod = 60;
            checkTrigger = 0;
            can_averages = false;
            can_stop = false;
            can_trigger = false;
            can_start_manually = false;
        }
    }

    public class SterilDiskMission : VelvirexMission
    {
        public SterilDiskMission()
            : base()
        {

        }
    }

    public class PressureDiskMission : VelvirexMission
    {
        public UInt16 averages2;

        public PressureDiskMission()
            : base()
        {
            averages2 = 2;
        }
    }

    public class PressureDisk05Mission : VelvirexMission
    {
        public UInt16 averages2;

        public PressureDisk05Mission()
            : base()
        {
            averages2 = 2;
        }
    }

    /// <summary>
    /// Derives from SterilDiskMission rather than directly from VelvirexMission, so its base
    /// defaults come through that chain before averages2 is set.
    /// </summary>
    public class HumiDiskMission : SterilDiskMission
    {
        public UInt16 averages2;

        public HumiDiskMission()
            : base()
        {
            averages2 = 2;
        }
    }

    public class VelvirexRead
    {
        public UInt16[] value;
        public UInt16[] error;

        /// <summary>
        /// value and error are parallel, zero-filled arrays of length n; a negative n makes the
        /// array allocation throw OverflowException.
        /// </summary>
        public VelvirexRead(int n)
        {
            value = new UInt16[n];
            error = new UInt16[n];
        }
    }
}
