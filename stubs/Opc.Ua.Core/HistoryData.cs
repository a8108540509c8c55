// Plain in-process stand-in for the OPC UA stack: the values of one node's history.
namespace Opc.Ua
{
    public class HistoryData : IEncodeable
    {
        public DataValueCollection DataValues { get; set; } = new DataValueCollection();
    }
}
