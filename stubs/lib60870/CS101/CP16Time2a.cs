// Small working replacement for lib60870 (IEC 60870-5-101/104; no registry serves it), written for
// this project from its callers in Briretec.Mos.Devices.Runtime (IEC60870).
namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101
{
    /// <summary>
    /// Two-octet time in milliseconds (0 to 59999), used for delays; only named by the fork's
    /// DelayAcquisitionHandler.
    /// </summary>
    public class CP16Time2a
    {
    }
}
