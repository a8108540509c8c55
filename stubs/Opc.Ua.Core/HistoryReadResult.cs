// Plain in-process stand-in for the OPC UA stack: the history of one node and where a next read goes on.
namespace Opc.Ua
{
    public class HistoryReadResult
    {
        public StatusCode StatusCode { get; set; }

        public byte[] ContinuationPoint { get; set; }

        /// <summary>Holds a HistoryData.</summary>
        public ExtensionObject HistoryData { get; set; }
    }
}
