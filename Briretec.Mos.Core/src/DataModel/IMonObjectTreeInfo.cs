/*
 * Entry point to the object tree, with one read-only manager view each for server, security,
 * devices, tags, OPC UA, scripts, data stores and time series.
 */
namespace Briretec.Mos.Core.DataModel
{
    public interface IMonObjectTreeInfo
    {
        IMonServerManagerInfo Server { get; }

        IMonSecurityManagerInfo Security { get; }

        IMonDeviceManagerInfo Devices { get; }

        IMonTagManagerInfo Tags { get; }

        IMonOpcUaManagerInfo OpcUa { get; }

        IMonScriptManagerInfo Scripts { get; }

        IMonStoreManagerInfo DataStores { get; }

        IMonTimeSeriesManagerInfo TimeSeries { get; }
    }
}
