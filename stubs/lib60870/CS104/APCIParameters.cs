// Small working replacement for lib60870 (IEC 60870-5-101/104; no registry serves it), written for
// this project from its callers in Briretec.Mos.Devices.Runtime (IEC60870).
namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS104
{
    /// <summary>
    /// IEC 104 link parameters: timeouts t0 (connect), t1 (acknowledge of a sent frame), t2 (send
    /// an S-frame at the latest), t3 (send TESTFR when idle) in seconds; k (unacknowledged I-frames
    /// sent at most) and w (acknowledge after w received I-frames at the latest).
    /// </summary>
    public class APCIParameters
    {
        public int T0 { get; set; } = 10;

        public int T1 { get; set; } = 15;

        public int T2 { get; set; } = 10;

        public int T3 { get; set; } = 20;

        public int K { get; set; } = 12;

        public int W { get; set; } = 8;

        public APCIParameters Clone() => (APCIParameters)MemberwiseClone();
    }
}
