// Small working replacement for Sharp7 (no registry serves it), written for this project from its
// callers in part 007 (S7).
namespace Sharp7
{
    /// <summary>
    /// Area and word-length codes of the S7 read/write var items.
    /// </summary>
    public static class S7Consts
    {
        public const int S7AreaPE = 0x81;
        public const int S7AreaPA = 0x82;
        public const int S7AreaMK = 0x83;
        public const int S7AreaDB = 0x84;

        public const int S7WLBit = 0x01;
        public const int S7WLByte = 0x02;
        public const int S7WLChar = 0x03;
        public const int S7WLWord = 0x04;
        public const int S7WLInt = 0x05;
        public const int S7WLDWord = 0x06;
        public const int S7WLDInt = 0x07;
        public const int S7WLReal = 0x08;
    }
}
