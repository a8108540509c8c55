/*
 * One item's read history: an OPC UA encodeable payload, a HasValues flag and a continuation
 * point.
 */
using Opc.Ua;

namespace Briretec.Mos.Core.Runtime.History
{
    public interface IMonReadHistoryData
    {
        IEncodeable GetHistory();

        bool HasValues { get; }
        MonHistoryContinuePoint StartFrom { get; }
    }
}
