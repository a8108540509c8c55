// Small working replacement for lib60870 (IEC 60870-5-101/104; no registry serves it), written for
// this project from its callers in Briretec.Mos.Devices.Runtime (IEC60870).
namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS104
{
    /// <summary>
    /// Frame counters of one link.
    /// </summary>
    public class ConnectionStatistics
    {
        private int _sentMsgCounter;
        private int _rcvdMsgCounter;

        public int SentMsgCounter => _sentMsgCounter;

        public int RcvdMsgCounter => _rcvdMsgCounter;

        internal void Sent() => System.Threading.Interlocked.Increment(ref _sentMsgCounter);

        internal void Received() => System.Threading.Interlocked.Increment(ref _rcvdMsgCounter);
    }
}
