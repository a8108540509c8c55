/*
 * Exposes a runtime tag as an OPC UA data variable whose attributes follow the tag. Handlers
 * subscribed in the constructor keep it in sync: value changes go to DoValueChanged, while changes
 * to data type, history or access rights rebuild the attributes. CleanCore removes those handlers.
 * Client writes go through WriteTagValue, which checks write permission and then writes to the tag
 * with the node manager lock released.
 */
using System;
using System.ComponentModel;
using System.Threading;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Runtime.OpcUa.System;
using Briretec.Mos.Core.Security.Runtime;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.Tags.Runtime;
using Briretec.Mos.Core.Utils;
using Opc.Ua;
using Opc.Ua.Server;

namespace Briretec.Mos.Core.Runtime.OpcUa.Variables {

    public sealed class MonOpcUaTagVariable :
        MonOpcUaDataSource<MonRuntimeTag> {

        public MonOpcUaTagVariable([NotNull] MonOpcUaNodeManager nodeManager, [NotNull] NodeState parent,
            [NotNull] MonRuntimeTag runtimeTag) : base(nodeManager, parent, runtimeTag) {

            if (parent == null) { throw new ArgumentNullException(nameof(parent)); }

            // These handlers keep a reference from the tag to this node until CleanCore removes
            // them, so both lists must stay in step.
            RuntimeObject.PropertyChanged += TagPropertyChanged;
            RuntimeObject.ValueChanged += TagValueChanged;
            // Installed as the node's write handler, so client writes reach the runtime tag
            // instead of only changing the node's stored value.
            OnWriteValue = WriteTagValue;
        }

        protected override void SnapshotChangedCore(object? sender, MonRuntimeObjectSnapshotChangedEventArgs e) {

            base.SnapshotChangedCore(sender, e);
            var currentProto = (MonTagPrototype)e.CurrentPrototype;
            var previousProto = (MonTagPrototype)e.PreviousPrototype;

            // Modify access right translation to access level
            if (currentProto.AccessRights != previousProto.AccessRights) {
                
                UpdateAttributes(NodeManager.SystemContext);
            }
        }

        private void TagPropertyChanged(object? sender, PropertyChangedEventArgs e) {

            if (e.PropertyName == nameof(RuntimeObject.DataType) ||
                e.PropertyName == nameof(RuntimeObject.CanReadHistory)) {

                UpdateAttributes(NodeManager.SystemContext);
            }
        }

        private void TagValueChanged(object? sender, MonDataSourceValuesChanged e) {

            DoValueChanged(e);
        }

        /// <summary>
        /// Translates access rights to OPC UA access level
        /// </summary>
        public static byte TranslateAccessRightsToAccessLevels(MonTagAccessRights accessRights) {

            // Both flags are checked first so combined rights map to the combined level:
            // Read|Write gives CurrentReadOrWrite, Write alone gives CurrentWrite, and no flags
            // give None.
            if (accessRights.HasFlag(MonTagAccessRights.Read) && accessRights.HasFlag(MonTagAccessRights.Write)) {
            
                return AccessLevels.CurrentReadOrWrite;
            }

            if (accessRights.HasFlag(MonTagAccessRights.Read)) {

                return AccessLevels.CurrentRead;
            }

            if (accessRights.HasFlag(MonTagAccessRights.Write)) {

                return AccessLevels.CurrentWrite;
            }

            return AccessLevels.None;
        }

        protected override void CleanCore() {

            base.CleanCore();

            RuntimeObject.PropertyChanged -= TagPropertyChanged;
            RuntimeObject.ValueChanged -= TagValueChanged;
        }

        protected override void UpdateAttributesCore(ISystemContext systemContext) {

            // Holding this lock keeps attribute changes from interleaving with other node
            // operations guarded by the same lock.
            lock (NodeManager.Lock){

                RuntimeObject.GetValueState(out var state);

                // Arrays are exposed as one-dimensional; any other type is scalar.
                if (RuntimeObject.DataType.IsArray) {
                
                    ValueRank = ValueRanks.OneDimension;
                }
                else {
                
                    ValueRank = ValueRanks.Scalar;
                }
                
                DataType = MonOpcUaUtils.GetOpcUaDataTypeId(RuntimeObject.DataType);
                Value = state.ActualValue;
                StatusCode = state.Status.ToOpcUaStatus();
                // AccessLevel and UserAccessLevel always get the same value; per-user limits are
                // enforced by the access checks in WriteTagValue and ReadAttribute.
                AccessLevel = UserAccessLevel = TranslateAccessRightsToAccessLevels(RuntimeObject.AccessRights);

                if (RuntimeObject.CanReadHistory) {

                    Historizing = true;
                    // History adds the HistoryRead bit to the level derived from access rights;
                    // for example, Read rights with history give CurrentRead|HistoryRead.
                    AccessLevel = UserAccessLevel = (byte)(TranslateAccessRightsToAccessLevels(RuntimeObject.AccessRights) | AccessLevels.HistoryRead);
                }
                else {

                    Historizing = false;
                }
                
                // Notifies monitors of the changed attributes for this node only (includeChildren
                // is false).
                ClearChangeMasks(systemContext, false);
            }
        }

        protected override void CreateInstance(NodeState parent, MonRuntimeTag runtimeObject,
            string pathPrefix, string id, bool addToPredefinedNodes) {

            NodeManager.CreateUaTag(parent, runtimeObject, pathPrefix, id, addToPredefinedNodes);
        }

        protected override bool ShouldBrowseProperties(MonOpcUaNodeManager nodeManager) {

            return nodeManager.BrowseTagProperties;
        }

        private ServiceResult WriteTagValue(ISystemContext context, NodeState nodeState, 
             NumericRange indexRange, QualifiedName dataEncoding, ref object value, 
                ref StatusCode statusCode, ref DateTime timestamp) {

            // A context without an operation context or identity yields null, which
            // ClientAccessChecksRequired treats as needing no checks.
            var userIdentity = ((ServerSystemContext)context)?.OperationContext?.UserIdentity;

            if (MonOpcUaClientAccessUtils.ClientAccessChecksRequired(
                RuntimeObject.RuntimeContext, userIdentity, out var user)) {

                if (MonOpcUaClientAccessUtils.AccessIsDenied(user, this,
                    MonOpcUaClientAccessUtils.MonOpcUaClientOpType.Write)) {

                    return StatusCodes.BadUserAccessDenied;
                }
            }

            try {

                // The handler runs with the node manager lock held by its caller. The lock is
                // released during the runtime write so other work needing it isn't held up, and
                // the finally block re-acquires it so the caller's locking stays balanced.
                Monitor.Exit(NodeManager.Lock);

                // The ref parameters receive the tag's resulting time, status and actual value, so
                // the client sees what the tag accepted rather than what it sent.
                var valueState = RuntimeObject.WriteValue(value);
                timestamp = valueState.UtcTime;
                statusCode = valueState.Status.ToOpcUaStatus();
                value = valueState.ActualValue;

                // An error reported by the tag keeps the status and adds its message; a thrown
                // exception below becomes BadUnexpectedError with the exception's message.
                return valueState.Error == null ? new ServiceResult(statusCode)
                    : new ServiceResult(statusCode, valueState.Error.Message);

            }
            catch (Exception exception) {

                statusCode = StatusCodes.BadUnexpectedError;
                return new ServiceResult(statusCode, exception.Message);
            }
            finally {

                Monitor.Enter(NodeManager.Lock);
            }
        }
    }
}
