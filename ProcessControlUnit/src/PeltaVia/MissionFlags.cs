namespace PeltaVia
{
    /// <summary>
    /// Mission flag bits as the panel tests them; the values are VelvirexMission's ACQ_FLAG_* bits.
    /// </summary>
    public class MissionFlags
    {
        public const ushort MISSION_NO_FLAG = 0;
        public const ushort FAST_START = VelvirexMission.ACQ_FLAG_RADIO;
        public const ushort STOPPED = VelvirexMission.ACQ_FLAG_STOPPED;
        public const ushort ENDED = VelvirexMission.ACQ_FLAG_MEMFULL;
    }

    /// <summary>
    /// Model bits: BATTERY is PeltaVia's BATTERY_MEASURE, SPEED its HI_SPEED.
    /// </summary>
    public enum VelvirexModel : ushort
    {
        BATTERY = 0x0100,
        SPEED = 0x0200,
    }

    public enum VelvirexPacket : ushort
    {
        GET_BATTERY_LEVEL = SolnoRel.packetDirectory.NET_GET_BATTERY_LEVEL,
    }
}
