// Small working replacement for Sharp7 (no registry serves it), written for this project from its
// callers in Briretec.Mos.Devices.Runtime (S7).
namespace Sharp7
{
    /// <summary>
    /// Area and word-length codes of the S7 read/write var items.
    /// </summary>
    public static class S7Consts
    {
        public const int S7AreaDB = 0x84;

        public const int S7WLByte = 0x02;
    }
}
