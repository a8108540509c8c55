// Plain in-process stand-in for the OPC UA server library: the service a request belongs to.
namespace Opc.Ua.Server
{
    public enum RequestType
    {
        Unknown = 0,
        CreateSession,
        ActivateSession,
        CloseSession,
        Read,
        HistoryRead,
        Write,
        Call,
        Browse,
        TranslateBrowsePathsToNodeIds,
        CreateMonitoredItems,
        ModifyMonitoredItems,
        DeleteMonitoredItems,
        CreateSubscription,
        ModifySubscription,
        DeleteSubscriptions,
        Publish
    }
}
