// Small working replacement for lib60870 (IEC 60870-5-101/104; no registry serves it), written for
// this project from its callers in Briretec.Mos.Devices.Runtime (IEC60870).
namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101
{
    /// <summary>
    /// The connection of a controlled station to its controlling station, as the station's handlers see it.
    /// </summary>
    public interface IMasterConnection
    {
        void SendASDU(ASDU asdu);

        /// <summary>
        /// Sends the ASDU back with cause activation confirmation, negative when negative is set.
        /// </summary>
        void SendACT_CON(ASDU asdu, bool negative);

        /// <summary>
        /// Sends the ASDU back with cause activation termination.
        /// </summary>
        void SendACT_TERM(ASDU asdu);

        ApplicationLayerParameters GetApplicationLayerParameters();
    }
}
