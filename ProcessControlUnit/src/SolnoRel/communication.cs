using System;
using System.Threading;

namespace SolnoRel
{
    /// <summary>
    /// Exchanges packets with the logger through the reader's byte transport. A frame on the wire,
    /// in both directions, is:
    ///   address (1 byte: the destination of a request, the source of a reply),
    ///   type (2 bytes), sequence (2 bytes), size (2 bytes), then size bytes of content;
    /// all little-endian. Each exchange is one attempt: callers do their own retries.
    /// </summary>
    public class communication
    {
        const int HEADER = 7;
        device port;

        public void setReaderPort(device port)
        {
            this.port = port;
        }

        public device getReaderPort()
        {
            return port;
        }

        /// <summary>
        /// Sends tx and fills rx with the reply. The reply type is not checked here; the packet
        /// getters do that. Throws errorTIMEOUT when no whole reply arrives within ms.
        /// </summary>
        public void exchangePacket(packet tx, packet rx, int ms)
        {
            if (port == null)
                throw new errorNOPORT();
            port.flush();
            byte[] frame = new byte[HEADER + tx.size];
            frame[0] = packet.defaultDest;
            frame[1] = (byte)tx.type;
            frame[2] = (byte)(tx.type >> 8);
            frame[3] = (byte)tx.sequence;
            frame[4] = (byte)(tx.sequence >> 8);
            frame[5] = (byte)tx.size;
            frame[6] = (byte)(tx.size >> 8);
            Array.Copy(tx.content, 0, frame, HEADER, tx.size);
            foreach (byte b in frame)
                if (!port.putByte(b))
                    throw new errorNOPORT();

            int start = Environment.TickCount;
            // The RS232 board echoes what it is sent: those bytes are not part of the reply.
            deviceRS232HD rs232 = port as deviceRS232HD;
            while (rs232 != null && rs232.ECHO.Count > 0)
            {
                if (Environment.TickCount - start > ms)
                    throw new errorTIMEOUT();
                rs232.checkEcho();
            }

            byte[] reply = new byte[HEADER + packet.MAX_CONTENT_SIZE];
            int length = HEADER;
            int received = 0;
            byte c = 0;
            while (received < length)
            {
                if (port.getByte(ref c))
                {
                    reply[received++] = c;
                    if (received == HEADER)
                    {
                        length = HEADER + (reply[5] | (reply[6] << 8));
                        if (length > reply.Length)
                            throw new errorFORMAT();
                    }
                }
                else if (Environment.TickCount - start > ms)
                    throw new errorTIMEOUT();
                else
                    Thread.Sleep(1);
            }
            rx.source = reply[0];
            rx.type = (ushort)(reply[1] | (reply[2] << 8));
            rx.sequence = (ushort)(reply[3] | (reply[4] << 8));
            rx.size = (uint)(length - HEADER);
            Array.Copy(reply, HEADER, rx.content, 0, length - HEADER);
        }

        /// <summary>
        /// The battery request; it travels as any other exchange.
        /// </summary>
        public void exchangePacketB(packet tx, packet rx, int ms)
        {
            exchangePacket(tx, rx, ms);
        }
    }
}
