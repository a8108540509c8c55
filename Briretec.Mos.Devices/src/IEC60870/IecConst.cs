namespace Briretec.Mos.Devices.IEC60870
{
    /// <summary>
    /// Limits fixed by IEC 60870-5-101/104.
    /// </summary>
    public static class IecConst
    {
        /// <summary>
        /// Information object address 0 is "irrelevant", so addresses start at 1.
        /// </summary>
        public const uint MinIoAddressValue = 1;

        /// <summary>
        /// The largest information object address of three octets.
        /// </summary>
        public const uint Max3OctetsIoAddressValue = 0x00FFFFFF;
    }
}
