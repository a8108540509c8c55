/*
 * Filters data-change notifications for a monitored item by the client's read permission before
 * they are queued. Each QueueValue call resolves the user identity and caches it in _lastIdentity,
 * so a later call can still use it once the session is gone. It then asks
 * MonOpcUaClientAccessUtils whether checks apply and whether reading the node's variable is
 * denied. Denied values are dropped, and the rest go to the base queue.
 */
using Briretec.Mos.Core.Runtime.OpcUa.Variables;
using Briretec.Mos.Core.Security.Runtime;
using Opc.Ua;
using Opc.Ua.Server;

namespace Briretec.Mos.Core.Runtime.OpcUa.System {

    public sealed class MonMonitoredItem : MonitoredItem {
        
        public MonMonitoredItem(IServerInternal server, INodeManager nodeManager, object? mangerHandle, uint subscriptionId,
        	uint id, ReadValueId itemToMonitor, DiagnosticsMasks diagnosticsMasks, TimestampsToReturn timestampsToReturn,
        	MonitoringMode monitoringMode, uint clientHandle, MonitoringFilter originalFilter, MonitoringFilter filterToUse,
            Range range, double samplingInterval, uint queueSize, bool discardOldest, double sourceSamplingInterval,
            IUserIdentity lastIdentity) : base(server, nodeManager, mangerHandle, subscriptionId, id, itemToMonitor,
            diagnosticsMasks, timestampsToReturn, monitoringMode, clientHandle, originalFilter, filterToUse, range,
            samplingInterval, queueSize, discardOldest, sourceSamplingInterval) {
            
            _lastIdentity = lastIdentity;
        }

        public override void QueueValue(DataValue value, ServiceResult error, bool bypassFilter) {

            // session may be closed
            IUserIdentity identity;

            try {

                // Without a subscription callback the cached identity is reused; otherwise the
                // session's current identity is read and stored for later calls.
                identity = SubscriptionCallback == null ? _lastIdentity : Session.Identity;
                _lastIdentity = identity;
            }
            catch (global::System.NullReferenceException) {

                // A NullReferenceException here is treated as a closed session, and the identity
                // cached by an earlier call is used instead (the constructor's value if no call
                // has cached one yet).
                identity = _lastIdentity;
            }

            if (MonOpcUaClientAccessUtils.ClientAccessChecksRequired(
                ((MonOpcUaNodeManager)NodeManager).RuntimeContext, identity, out var user)) {
                
                var handle = ManagerHandle as NodeHandle;

                // Items whose handle isn't a NodeHandle, or whose node isn't an IMonOpcUaVariable,
                // skip the permission check and are queued.
                if (handle != null) {

                    if (handle.Node is IMonOpcUaVariable variable &&
                        MonOpcUaClientAccessUtils.AccessIsDenied(
                            user, variable, MonOpcUaClientAccessUtils.MonOpcUaClientOpType.Read)) {

                        // Returning skips base.QueueValue, so the client gets no notification for
                        // this value. A username that matches no runtime user also ends here,
                        // since AccessIsDenied denies a null user.
                        return;
                    }
                }
            }

            base.QueueValue(value, error, bypassFilter);
        }
        
        private IUserIdentity _lastIdentity;
    }
}
