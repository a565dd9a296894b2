namespace ProcessControlUnit
{
    /// <summary>
    /// Message types of the C420; a reply carries the type of its request, and 0xFF means busy.
    /// </summary>
    public partial class C420_MESSAGE
    {
        public const byte TYPE_ID = 0x01;
        public const byte TYPE_VALUES = 0x02;
        public const byte TYPE_FLASH_ERASE = 0x80;
        public const byte TYPE_FLASH_WRITE = 0x81;
        public const byte TYPE_FLASH_READ = 0x82;
    }
}
