/*
 * Tests the SolnoRel communication layer without hardware. An exchange with a reader that never
 * replies must end in errorTIMEOUT. Packet getters must throw when the packet's type is wrong or
 * its size is too small for the field, and must read the field once the size covers it.
 */
using SolnoRel;
using Xunit;

namespace Tests
{
    public class SolnoRelTests
    {
        /// <summary>
        /// A reader that takes every byte and never answers.
        /// </summary>
        class SilentReader : device
        {
            public string[] listDevices() { return new string[0]; }
            public bool open(int device, uint baud) { return true; }
            public bool close() { return true; }
            public bool putByte(byte b) { return true; }
            /// <summary>
            /// Every read fails, so no reply byte ever arrives and an exchange can only end by
            /// timing out.
            /// </summary>
            public bool getByte(ref byte b) { return false; }
            public bool flush() { return true; }
            public bool synchronize() { return true; }
            public bool signal(bool on) { return true; }
            public bool GetSerialNumber(out string s) { s = "silent"; return true; }
        }

        [Fact]
        public void NoAnswerTimesOut()
        {
            communication link = new communication();
            link.setReaderPort(new SilentReader());
            packetNET_CONNECT rx = new packetNET_CONNECT();
            // A timeout argument of 50 keeps the test short while the silent reader makes the
            // timeout certain.
            Assert.Throws<errorTIMEOUT>(() => link.exchangePacket(new packetNET_CONNECT(), rx, 50));
        }

        [Fact]
        public void GettersRefuseAnotherTypeAndAShortReply()
        {
            packetNET_STOP_MISSION stop = new packetNET_STOP_MISSION();
            // The stop-mission packet is given another packet's type, so reading its flags throws
            // errorBADTYPE.
            stop.type = packetDirectory.NET_SPOT_READ;
            stop.size = 2;
            Assert.Throws<errorBADTYPE>(() => stop.flags);

            packetNET_CONNECT connect = new packetNET_CONNECT();
            // A size of 6 is too short for model, so the getter throws errorFORMAT. At size 46,
            // the 0x1234 written at content offset 2 reads back as model.
            connect.size = 6;
            Assert.Throws<errorFORMAT>(() => connect.model);
            connect.size = 46;
            connect.contentWriteUInt16(0x1234, 2);
            Assert.Equal(0x1234, connect.model);

            // A 24-byte JUMBO mission holds averages1 where stop would be.
            packetNET_JUMBO_START_MISSION mission = new packetNET_JUMBO_START_MISSION();
            mission.size = 24;
            mission.contentWriteUInt16(5, 22);
            Assert.Equal(5, mission.averages1);
            // At this size, stop does not read those bytes and reports uint.MaxValue.
            Assert.Equal(uint.MaxValue, mission.stop);
        }
    }
}
