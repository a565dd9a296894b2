/*
 * Builds a flash-write request message: Init sets the type and fixed bytes, and Set stores a
 * one-byte address at data[6] and 48 payload bytes at data[7..54].
 */
namespace ProcessControlUnit
{
    public class C420_MESSAGE_FLASH_WRITE : C420_MESSAGE
    {
        void Init()
        {
            type = TYPE_FLASH_WRITE;
            data[0] = 0x57;
            data[1] = 0x52;
            data[2] = 0x49;
            data[3] = 0x54;
            data[4] = 0x45;
            data[5] = 0x00;
            data[6] = 0x00;
        }

        public C420_MESSAGE_FLASH_WRITE() 
        {
            Init();
        }

        public C420_MESSAGE_FLASH_WRITE(int address, byte[] buffer, int offset)
        {
            Init();
            Set(address, buffer, offset);
        }

        public void Set(int address, byte[] buffer, int offset)
        {
            // The cast keeps only the low 8 bits, so 0x1234 becomes 0x34.
            data[6] = (byte)address;
            // i advances only when a byte is copied, so once buffer runs out the rest is padded
            // with 0xff; with 10 bytes left, 10 are copied and 38 padded.
            for (int i = 0, j = 7; j < 55; j++)
            {
                if (offset + i < buffer.Length)
                    data[j] = buffer[offset + i++];
                else
                    data[j] = 0xff;
            }
        }

        public byte Address
        {
            get
            {
                return data[6];
            }
            set
            {
                data[6] = value;
            }
        }
    }
}
