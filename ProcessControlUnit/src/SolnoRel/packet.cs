using System;

namespace SolnoRel
{
    /// <summary>
    /// One message of the logger link: command type, block sequence, content length and up to
    /// MAX_CONTENT_SIZE bytes of content. Multi-byte content fields are little-endian.
    /// </summary>
    public class packet : packetDirectory
    {
        /// <summary>
        /// Address the requests go to; replies carry the sender's address in source.
        /// </summary>
        public static byte defaultDest = 0;

        public ushort type;
        public uint size;
        public ushort sequence;
        public byte source;
        public byte[] content = new byte[MAX_CONTENT_SIZE];

        public byte contentReadByte(int ofs)
        {
            return content[ofs];
        }

        public ushort contentReadUInt16(int ofs)
        {
            return (ushort)(content[ofs] | (content[ofs + 1] << 8));
        }

        public uint contentReadUInt32(int ofs)
        {
            return (uint)(contentReadUInt16(ofs) | (contentReadUInt16(ofs + 2) << 16));
        }

        public void contentWriteUInt16(ushort value, int ofs)
        {
            content[ofs] = (byte)value;
            content[ofs + 1] = (byte)(value >> 8);
        }

        public void contentWriteUInt32(uint value, int ofs)
        {
            contentWriteUInt16((ushort)value, ofs);
            contentWriteUInt16((ushort)(value >> 16), ofs + 2);
        }
    }

    /// <summary>
    /// Command codes of the packets that name them by type; the values are packetDirectory's.
    /// </summary>
    public enum packetTYPE : ushort
    {
        NET_PRESSURE_START_MISSION = packetDirectory.NET_START_MISSION,
        NET_STOP_MISSION = packetDirectory.NET_STOP_MISSION,
        NET_INSTANT_READ = packetDirectory.NET_SPOT_READ,
    }

    /// <summary>
    /// Error codes of a reading channel.
    /// </summary>
    public class TSC_error
    {
        public const ushort NOERR = 0;
        /// <summary>
        /// The drivers preset this before a read, so it marks a read that did not complete.
        /// </summary>
        public const ushort INVALID = 0x63;
    }

    public class error : Exception
    {
        public error() { }
        public error(string message) : base(message) { }
    }

    /// <summary>
    /// No reply arrived in time.
    /// </summary>
    public class errorTIMEOUT : error { }

    /// <summary>
    /// The reply is too short for the field asked for.
    /// </summary>
    public class errorFORMAT : error { }

    /// <summary>
    /// The packet holds another command type.
    /// </summary>
    public class errorBADTYPE : error { }

    /// <summary>
    /// No reader port, or not the kind of port the operation needs.
    /// </summary>
    public class errorNOPORT : error { }
}
