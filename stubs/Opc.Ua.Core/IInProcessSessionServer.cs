// Plain in-process stand-in for the OPC UA stack: the services a server of this process offers to the
// client sessions of this process. It takes the place of the OPC UA binary protocol: a client calls
// these methods directly on the server it found by endpoint URL.
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;

namespace Opc.Ua
{
    internal interface IInProcessSessionServer
    {
        bool IsRunning { get; }

        EndpointDescriptionCollection GetEndpoints();

        /// <summary>Creates a session on the endpoint and returns its authentication token.</summary>
        NodeId CreateSession(EndpointDescription endpoint, string sessionName, X509Certificate2 clientCertificate,
            double requestedSessionTimeout, out double revisedSessionTimeout);

        void ActivateSession(NodeId authenticationToken, UserIdentityToken identityToken);

        void CloseSession(NodeId authenticationToken, bool deleteSubscriptions);

        ResponseHeader Read(RequestHeader requestHeader, double maxAge, TimestampsToReturn timestampsToReturn,
            IList<ReadValueId> nodesToRead, out List<DataValue> results);

        ResponseHeader Write(RequestHeader requestHeader, IList<WriteValue> nodesToWrite, out StatusCodeCollection results);

        ResponseHeader Browse(RequestHeader requestHeader, ViewDescription view, IList<BrowseDescription> nodesToBrowse,
            out List<StatusCode> statusCodes, out List<ReferenceDescriptionCollection> references);

        ResponseHeader TranslateBrowsePathsToNodeIds(RequestHeader requestHeader, BrowsePathCollection browsePaths,
            out BrowsePathResultCollection results, out DiagnosticInfoCollection diagnosticInfos);

        ResponseHeader Call(RequestHeader requestHeader, IList<CallMethodRequest> methodsToCall, out List<CallMethodResult> results);

        ResponseHeader HistoryRead(RequestHeader requestHeader, ExtensionObject historyReadDetails,
            TimestampsToReturn timestampsToReturn, bool releaseContinuationPoints, IList<HistoryReadValueId> nodesToRead,
            out HistoryReadResultCollection results);

        ResponseHeader CreateSubscription(RequestHeader requestHeader, double requestedPublishingInterval,
            uint requestedLifetimeCount, uint requestedMaxKeepAliveCount, uint maxNotificationsPerPublish,
            bool publishingEnabled, byte priority, out uint subscriptionId, out double revisedPublishingInterval,
            out uint revisedLifetimeCount, out uint revisedMaxKeepAliveCount);

        ResponseHeader ModifySubscription(RequestHeader requestHeader, uint subscriptionId, double requestedPublishingInterval,
            uint requestedLifetimeCount, uint requestedMaxKeepAliveCount, uint maxNotificationsPerPublish, byte priority,
            out double revisedPublishingInterval, out uint revisedLifetimeCount, out uint revisedMaxKeepAliveCount);

        ResponseHeader DeleteSubscriptions(RequestHeader requestHeader, IList<uint> subscriptionIds, out List<StatusCode> results);

        ResponseHeader CreateMonitoredItems(RequestHeader requestHeader, uint subscriptionId, TimestampsToReturn timestampsToReturn,
            IList<MonitoredItemCreateRequest> itemsToCreate, out List<MonitoredItemCreateResult> results);

        ResponseHeader ModifyMonitoredItems(RequestHeader requestHeader, uint subscriptionId, TimestampsToReturn timestampsToReturn,
            IList<MonitoredItemModifyRequest> itemsToModify, out List<MonitoredItemModifyResult> results);

        ResponseHeader DeleteMonitoredItems(RequestHeader requestHeader, uint subscriptionId, IList<uint> monitoredItemIds,
            out List<StatusCode> results);

        /// <summary>Waits for the next message of the session's subscriptions; null when none came in time.</summary>
        Task<PublishResult> PublishAsync(RequestHeader requestHeader, CancellationToken cancellationToken);
    }
}
