// Small working replacement for lib60870 (IEC 60870-5-101/104; no registry serves it), written for
// this project from its callers in Briretec.Mos.Devices.Runtime (IEC60870).
namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101
{
    /// <summary>
    /// Field sizes of the ASDU header and the largest ASDU; the defaults are those of IEC 104.
    /// </summary>
    public class ApplicationLayerParameters
    {
        public int SizeOfTypeId { get; set; } = 1;

        public int SizeOfVSQ { get; set; } = 1;

        /// <summary>
        /// 1 (cause only) or 2 (cause and originator address).
        /// </summary>
        public int SizeOfCOT { get; set; } = 2;

        public int OA { get; set; }

        /// <summary>
        /// 1 or 2 octets of common address.
        /// </summary>
        public int SizeOfCA { get; set; } = 2;

        /// <summary>
        /// 1, 2 or 3 octets of information object address.
        /// </summary>
        public int SizeOfIOA { get; set; } = 3;

        public int MaxSizeOfASDU { get; set; } = 249;

        public ApplicationLayerParameters Clone() => (ApplicationLayerParameters)MemberwiseClone();
    }
}
