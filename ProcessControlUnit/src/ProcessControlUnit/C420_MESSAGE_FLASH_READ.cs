/*
 * Builds a flash-read request message: Init sets the message type and fixed leading bytes of data,
 * and Address gets or sets the single byte at data[6].
 */
namespace ProcessControlUnit
{
    public class C420_MESSAGE_FLASH_READ : C420_MESSAGE
    {
        void Init()
        {
            type = TYPE_FLASH_READ;
            data[0] = 0x52;
            data[1] = 0x45;
            data[2] = 0x41;
            data[3] = 0x44;
            data[4] = 0x00;
            data[6] = 0x00;
        }

        public C420_MESSAGE_FLASH_READ()
        {
            Init();
        }

        /// <summary>
        /// Being a byte, the address is limited to 0–255.
        /// </summary>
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
