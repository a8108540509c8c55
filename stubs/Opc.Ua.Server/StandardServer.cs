// Plain in-process stand-in for the OPC UA server library: a server application. Starting it builds
// the server state and the node managers' address space and registers its endpoints in the process;
// client sessions of this process then call its services directly (no network protocol).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;

namespace Opc.Ua.Server
{
    public class StandardServer : ServerBase, IInProcessSessionServer
    {
        private static readonly TimeSpan PublishWait = TimeSpan.FromSeconds(5);

        private ServerInternalData _serverInternal;

        #region Start and stop

        protected override void StartApplication(ApplicationConfiguration configuration)
        {
            var properties = LoadServerProperties();
            var server = new ServerInternalData(configuration, properties);

            try
            {
                server.NodeManager = CreateMasterNodeManager(server, configuration);
                server.NodeManager.Startup();
                server.State = ServerState.Running;
                server.StartMaintenance();
                _serverInternal = server;

                OnServerStarted(server);
            }
            catch
            {
                _serverInternal = null;
                server.Dispose();
                throw;
            }
        }

        protected override void StopApplication()
        {
            var server = _serverInternal;

            if (server == null)
            {
                return;
            }

            try
            {
                OnServerStopping();
            }
            finally
            {
                _serverInternal = null;
                server.Dispose();
            }
        }

        protected virtual void OnServerStarted(IServerInternal server)
        {
        }

        protected virtual void OnServerStopping()
        {
        }

        protected virtual MasterNodeManager CreateMasterNodeManager(IServerInternal server, ApplicationConfiguration configuration)
        {
            return new MasterNodeManager(server, configuration, null);
        }

        protected virtual ServerProperties LoadServerProperties()
        {
            var version = Assembly.GetEntryAssembly()?.GetName().Version ?? new Version(1, 0);

            return new ServerProperties
            {
                ManufacturerName = string.Empty,
                ProductName = Configuration?.ApplicationName,
                ProductUri = Configuration?.ProductUri,
                SoftwareVersion = version.ToString(),
                BuildNumber = version.Build.ToString(),
                BuildDate = DateTime.UtcNow
            };
        }

        #endregion

        #region Services

        public virtual ResponseHeader TranslateBrowsePathsToNodeIds(RequestHeader requestHeader, BrowsePathCollection browsePaths,
            out BrowsePathResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            var context = Validate(requestHeader, RequestType.TranslateBrowsePathsToNodeIds, out var server);

            if (browsePaths == null || browsePaths.Count == 0)
            {
                throw new ServiceResultException(StatusCodes.BadNothingToDo);
            }

            results = server.NodeManager.TranslateBrowsePathsToNodeIds(context, browsePaths);
            diagnosticInfos = new DiagnosticInfoCollection();

            return CreateResponse(requestHeader);
        }

        bool IInProcessSessionServer.IsRunning => IsStarted && _serverInternal?.State == ServerState.Running;

        EndpointDescriptionCollection IInProcessSessionServer.GetEndpoints() => GetEndpointDescriptions();

        NodeId IInProcessSessionServer.CreateSession(EndpointDescription endpoint, string sessionName,
            X509Certificate2 clientCertificate, double requestedSessionTimeout, out double revisedSessionTimeout)
        {
            var server = GetServer();

            var match = GetEndpointDescriptions().FirstOrDefault(x =>
                x.SecurityMode == endpoint?.SecurityMode && x.SecurityPolicyUri == endpoint?.SecurityPolicyUri);

            if (match == null)
            {
                throw new ServiceResultException(StatusCodes.BadSecurityPolicyRejected);
            }

            if (match.SecurityMode != MessageSecurityMode.None)
            {
                if (clientCertificate == null)
                {
                    throw new ServiceResultException(StatusCodes.BadCertificateInvalid, "A secured endpoint needs a client certificate.");
                }

                try
                {
                    Configuration.CertificateValidator?.Validate(new X509Certificate2Collection(clientCertificate));
                }
                catch (ServiceResultException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    throw new ServiceResultException(StatusCodes.BadCertificateInvalid, e);
                }
            }

            var session = server.Sessions.CreateSession(match, sessionName, requestedSessionTimeout, out revisedSessionTimeout);
            return session.AuthenticationToken;
        }

        void IInProcessSessionServer.ActivateSession(NodeId authenticationToken, UserIdentityToken identityToken)
        {
            GetServer().Sessions.ActivateSession(authenticationToken, identityToken);
        }

        void IInProcessSessionServer.CloseSession(NodeId authenticationToken, bool deleteSubscriptions)
        {
            GetServer().Sessions.CloseSession(authenticationToken);
        }

        ResponseHeader IInProcessSessionServer.Read(RequestHeader requestHeader, double maxAge, TimestampsToReturn timestampsToReturn,
            IList<ReadValueId> nodesToRead, out List<DataValue> results)
        {
            var context = Validate(requestHeader, RequestType.Read, out var server);
            CheckNotEmpty(nodesToRead);
            CheckTimestamps(timestampsToReturn);

            var values = new DataValue[nodesToRead.Count];
            var errors = CreateErrors(nodesToRead.Count, StatusCodes.BadNodeIdUnknown);

            server.NodeManager.Read(context, maxAge, nodesToRead, values, errors);

            results = new List<DataValue>(values.Length);

            for (var i = 0; i < values.Length; i++)
            {
                var value = values[i] ?? new DataValue { ServerTimestamp = DateTime.UtcNow };

                if (ServiceResult.IsBad(errors[i]))
                {
                    value.Value = null;
                    value.StatusCode = errors[i].StatusCode;
                }

                results.Add(ApplyTimestamps(value, timestampsToReturn));
            }

            return CreateResponse(requestHeader);
        }

        ResponseHeader IInProcessSessionServer.Write(RequestHeader requestHeader, IList<WriteValue> nodesToWrite,
            out StatusCodeCollection results)
        {
            var context = Validate(requestHeader, RequestType.Write, out var server);
            CheckNotEmpty(nodesToWrite);

            var errors = CreateErrors(nodesToWrite.Count, StatusCodes.BadNodeIdUnknown);

            server.NodeManager.Write(context, nodesToWrite, errors);

            results = new StatusCodeCollection(errors.Select(x => x?.StatusCode ?? StatusCodes.Good));
            return CreateResponse(requestHeader);
        }

        ResponseHeader IInProcessSessionServer.Browse(RequestHeader requestHeader, ViewDescription view,
            IList<BrowseDescription> nodesToBrowse, out List<StatusCode> statusCodes, out List<ReferenceDescriptionCollection> references)
        {
            var context = Validate(requestHeader, RequestType.Browse, out var server);
            CheckNotEmpty(nodesToBrowse);

            statusCodes = new List<StatusCode>();
            references = new List<ReferenceDescriptionCollection>();

            foreach (var nodeToBrowse in nodesToBrowse)
            {
                var result = new ReferenceDescriptionCollection();
                statusCodes.Add(server.NodeManager.Browse(context, view, nodeToBrowse, result));
                references.Add(result);
            }

            return CreateResponse(requestHeader);
        }

        ResponseHeader IInProcessSessionServer.TranslateBrowsePathsToNodeIds(RequestHeader requestHeader,
            BrowsePathCollection browsePaths, out BrowsePathResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            return TranslateBrowsePathsToNodeIds(requestHeader, browsePaths, out results, out diagnosticInfos);
        }

        ResponseHeader IInProcessSessionServer.Call(RequestHeader requestHeader, IList<CallMethodRequest> methodsToCall,
            out List<CallMethodResult> results)
        {
            var context = Validate(requestHeader, RequestType.Call, out var server);
            CheckNotEmpty(methodsToCall);

            var callResults = new CallMethodResult[methodsToCall.Count];
            var errors = CreateErrors(methodsToCall.Count, StatusCodes.BadNodeIdUnknown);

            server.NodeManager.Call(context, methodsToCall, callResults, errors);

            results = new List<CallMethodResult>();

            for (var i = 0; i < callResults.Length; i++)
            {
                var result = callResults[i] ?? new CallMethodResult();
                result.StatusCode = errors[i]?.StatusCode ?? StatusCodes.Good;
                results.Add(result);
            }

            return CreateResponse(requestHeader);
        }

        ResponseHeader IInProcessSessionServer.HistoryRead(RequestHeader requestHeader, ExtensionObject historyReadDetails,
            TimestampsToReturn timestampsToReturn, bool releaseContinuationPoints, IList<HistoryReadValueId> nodesToRead,
            out HistoryReadResultCollection results)
        {
            var context = Validate(requestHeader, RequestType.HistoryRead, out var server);
            CheckNotEmpty(nodesToRead);
            CheckTimestamps(timestampsToReturn);

            if (!(historyReadDetails?.Body is HistoryReadDetails details))
            {
                throw new ServiceResultException(StatusCodes.BadHistoryOperationUnsupported);
            }

            var historyResults = new HistoryReadResult[nodesToRead.Count];
            var errors = CreateErrors(nodesToRead.Count, StatusCodes.BadNodeIdUnknown);

            server.NodeManager.HistoryRead(context, details, timestampsToReturn, releaseContinuationPoints, nodesToRead,
                historyResults, errors);

            results = new HistoryReadResultCollection();

            for (var i = 0; i < historyResults.Length; i++)
            {
                var result = historyResults[i] ?? new HistoryReadResult();

                if (errors[i] != null)
                {
                    result.StatusCode = errors[i].StatusCode;
                }

                results.Add(result);
            }

            return CreateResponse(requestHeader);
        }

        ResponseHeader IInProcessSessionServer.CreateSubscription(RequestHeader requestHeader, double requestedPublishingInterval,
            uint requestedLifetimeCount, uint requestedMaxKeepAliveCount, uint maxNotificationsPerPublish, bool publishingEnabled,
            byte priority, out uint subscriptionId, out double revisedPublishingInterval, out uint revisedLifetimeCount,
            out uint revisedMaxKeepAliveCount)
        {
            var context = Validate(requestHeader, RequestType.CreateSubscription, out var server);

            var subscription = server.CreateSubscription(context, requestedPublishingInterval, requestedLifetimeCount,
                requestedMaxKeepAliveCount, maxNotificationsPerPublish, publishingEnabled, priority);

            subscriptionId = subscription.Id;
            revisedPublishingInterval = subscription.PublishingInterval;
            revisedLifetimeCount = subscription.LifetimeCount;
            revisedMaxKeepAliveCount = subscription.MaxKeepAliveCount;

            return CreateResponse(requestHeader);
        }

        ResponseHeader IInProcessSessionServer.ModifySubscription(RequestHeader requestHeader, uint subscriptionId,
            double requestedPublishingInterval, uint requestedLifetimeCount, uint requestedMaxKeepAliveCount,
            uint maxNotificationsPerPublish, byte priority, out double revisedPublishingInterval, out uint revisedLifetimeCount,
            out uint revisedMaxKeepAliveCount)
        {
            var context = Validate(requestHeader, RequestType.ModifySubscription, out var server);
            var subscription = server.GetSubscription(context, subscriptionId);

            server.ModifySubscription(subscription, requestedPublishingInterval, requestedLifetimeCount, requestedMaxKeepAliveCount,
                maxNotificationsPerPublish, priority);

            revisedPublishingInterval = subscription.PublishingInterval;
            revisedLifetimeCount = subscription.LifetimeCount;
            revisedMaxKeepAliveCount = subscription.MaxKeepAliveCount;

            return CreateResponse(requestHeader);
        }

        ResponseHeader IInProcessSessionServer.DeleteSubscriptions(RequestHeader requestHeader, IList<uint> subscriptionIds,
            out List<StatusCode> results)
        {
            var context = Validate(requestHeader, RequestType.DeleteSubscriptions, out var server);
            CheckNotEmpty(subscriptionIds);

            results = new List<StatusCode>();

            foreach (var id in subscriptionIds)
            {
                try
                {
                    server.DeleteSubscription(context, server.GetSubscription(context, id));
                    results.Add(StatusCodes.Good);
                }
                catch (ServiceResultException e)
                {
                    results.Add(e.StatusCode);
                }
            }

            return CreateResponse(requestHeader);
        }

        ResponseHeader IInProcessSessionServer.CreateMonitoredItems(RequestHeader requestHeader, uint subscriptionId,
            TimestampsToReturn timestampsToReturn, IList<MonitoredItemCreateRequest> itemsToCreate,
            out List<MonitoredItemCreateResult> results)
        {
            var context = Validate(requestHeader, RequestType.CreateMonitoredItems, out var server);
            CheckNotEmpty(itemsToCreate);
            CheckTimestamps(timestampsToReturn);

            var subscription = server.GetSubscription(context, subscriptionId);
            var errors = CreateErrors(itemsToCreate.Count, StatusCodes.BadNodeIdUnknown);
            var filterResults = new MonitoringFilterResult[itemsToCreate.Count];
            var monitoredItems = new IMonitoredItem[itemsToCreate.Count];

            for (var i = 0; i < itemsToCreate.Count; i++)
            {
                if (itemsToCreate[i].MonitoringMode < MonitoringMode.Disabled || itemsToCreate[i].MonitoringMode > MonitoringMode.Reporting)
                {
                    errors[i] = StatusCodes.BadMonitoringModeInvalid;
                    itemsToCreate[i].Processed = true;
                }
            }

            server.CreateMonitoredItems(context, subscription, timestampsToReturn, itemsToCreate, errors, filterResults, monitoredItems);

            results = new List<MonitoredItemCreateResult>();

            for (var i = 0; i < itemsToCreate.Count; i++)
            {
                var result = new MonitoredItemCreateResult { StatusCode = errors[i]?.StatusCode ?? StatusCodes.Good };

                if (monitoredItems[i] is MonitoredItem item)
                {
                    subscription.AddItem(item);
                    result.MonitoredItemId = item.Id;
                    result.RevisedSamplingInterval = item.SamplingInterval;
                    result.RevisedQueueSize = item.QueueSize;
                }

                results.Add(result);
            }

            return CreateResponse(requestHeader);
        }

        ResponseHeader IInProcessSessionServer.ModifyMonitoredItems(RequestHeader requestHeader, uint subscriptionId,
            TimestampsToReturn timestampsToReturn, IList<MonitoredItemModifyRequest> itemsToModify,
            out List<MonitoredItemModifyResult> results)
        {
            var context = Validate(requestHeader, RequestType.ModifyMonitoredItems, out var server);
            CheckNotEmpty(itemsToModify);
            CheckTimestamps(timestampsToReturn);

            var subscription = server.GetSubscription(context, subscriptionId);
            var items = itemsToModify.Select(x => (IMonitoredItem)subscription.FindItem(x.MonitoredItemId)).ToList();
            var errors = CreateErrors(itemsToModify.Count, StatusCodes.BadMonitoredItemIdInvalid);
            var filterResults = new MonitoringFilterResult[itemsToModify.Count];

            server.NodeManager.ModifyMonitoredItems(context, timestampsToReturn, items, itemsToModify, errors, filterResults);

            results = new List<MonitoredItemModifyResult>();

            for (var i = 0; i < itemsToModify.Count; i++)
            {
                var item = items[i] as MonitoredItem;

                results.Add(new MonitoredItemModifyResult
                {
                    StatusCode = errors[i]?.StatusCode ?? StatusCodes.Good,
                    RevisedSamplingInterval = item?.SamplingInterval ?? 0,
                    RevisedQueueSize = item?.QueueSize ?? 0
                });
            }

            return CreateResponse(requestHeader);
        }

        ResponseHeader IInProcessSessionServer.DeleteMonitoredItems(RequestHeader requestHeader, uint subscriptionId,
            IList<uint> monitoredItemIds, out List<StatusCode> results)
        {
            var context = Validate(requestHeader, RequestType.DeleteMonitoredItems, out var server);
            CheckNotEmpty(monitoredItemIds);

            var subscription = server.GetSubscription(context, subscriptionId);
            var items = new List<IMonitoredItem>();
            var positions = new List<int>();

            results = new List<StatusCode>();

            for (var i = 0; i < monitoredItemIds.Count; i++)
            {
                var item = subscription.RemoveItem(monitoredItemIds[i]);
                results.Add(item == null ? StatusCodes.BadMonitoredItemIdInvalid : StatusCodes.Good);

                if (item != null)
                {
                    items.Add(item);
                    positions.Add(i);
                }
            }

            if (items.Count > 0)
            {
                var errors = CreateErrors(items.Count, StatusCodes.BadMonitoredItemIdInvalid);
                server.NodeManager.DeleteMonitoredItems(context, items, errors);

                for (var i = 0; i < items.Count; i++)
                {
                    results[positions[i]] = errors[i]?.StatusCode ?? StatusCodes.Good;
                }
            }

            return CreateResponse(requestHeader);
        }

        async Task<PublishResult> IInProcessSessionServer.PublishAsync(RequestHeader requestHeader, CancellationToken cancellationToken)
        {
            var context = Validate(requestHeader, RequestType.Publish, out _);
            return await context.Session.WaitForMessageAsync(PublishWait, cancellationToken).ConfigureAwait(false);
        }

        #endregion

        #region Helpers

        private ServerInternalData GetServer()
        {
            var server = _serverInternal;

            if (server == null || server.State != ServerState.Running)
            {
                throw new ServiceResultException(StatusCodes.BadShutdown);
            }

            return server;
        }

        private OperationContext Validate(RequestHeader requestHeader, RequestType requestType, out ServerInternalData server)
        {
            server = GetServer();
            return server.Sessions.ValidateRequest(requestHeader, requestType);
        }

        private static ResponseHeader CreateResponse(RequestHeader requestHeader) =>
            new ResponseHeader { RequestHandle = requestHeader?.RequestHandle ?? 0, ServiceResult = StatusCodes.Good };

        private static ServiceResult[] CreateErrors(int count, uint statusCode)
        {
            var errors = new ServiceResult[count];

            for (var i = 0; i < count; i++)
            {
                errors[i] = new ServiceResult(statusCode);
            }

            return errors;
        }

        private static void CheckNotEmpty<T>(ICollection<T> items)
        {
            if (items == null || items.Count == 0)
            {
                throw new ServiceResultException(StatusCodes.BadNothingToDo);
            }
        }

        private static void CheckTimestamps(TimestampsToReturn timestampsToReturn)
        {
            if (timestampsToReturn < TimestampsToReturn.Source || timestampsToReturn > TimestampsToReturn.Neither)
            {
                throw new ServiceResultException(StatusCodes.BadTimestampsToReturnInvalid);
            }
        }

        private static DataValue ApplyTimestamps(DataValue value, TimestampsToReturn timestampsToReturn)
        {
            if (timestampsToReturn == TimestampsToReturn.Source || timestampsToReturn == TimestampsToReturn.Neither)
            {
                value.ServerTimestamp = DateTime.MinValue;
            }

            if (timestampsToReturn == TimestampsToReturn.Server || timestampsToReturn == TimestampsToReturn.Neither)
            {
                value.SourceTimestamp = DateTime.MinValue;
            }

            return value;
        }

        #endregion
    }
}
