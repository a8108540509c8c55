// Small working replacement for lib60870 (IEC 60870-5-101/104; no registry serves it), written for
// this project from its callers in Briretec.Mos.Devices.Runtime (IEC60870).
namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101
{
    /// <summary>
    /// A controlling station's side of a link: sends ASDUs with the link's application layer parameters.
    /// </summary>
    public abstract class Master
    {
        public abstract void SendASDU(ASDU asdu);

        public abstract ApplicationLayerParameters GetApplicationLayerParameters();
    }
}
