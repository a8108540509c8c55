/*
 * Exposes a runtime object property as an OPC UA scalar variable that clients can read and,
 * depending on the access mode and the property's read-only flag, also write. Value-changed events
 * are pushed into the node under the node manager lock, and enum values are converted to Int64.
 * UpdateAttributesCore sets the type, value and access levels. Writes go through CustomWriteValue,
 * which checks anonymous and per-user access, then releases the node manager lock around SetValue
 * and retakes it afterwards. CleanCore unsubscribes from the value events.
 */
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Runtime.OpcUa.System;
using System;
using System.Threading;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.OpcUa;
using Briretec.Mos.Core.Security.Runtime;
using Briretec.Mos.Core.Utils;
using Opc.Ua;
using StatusCode = Opc.Ua.StatusCode;

namespace Briretec.Mos.Core.Runtime.OpcUa.Variables
{
    /// <summary>
    /// An object property variable
    /// </summary>
    public sealed class MonOpcUaObjectProperty : MonOpcUaVariable<MonRuntimeObjectProperty>
    {
        /// <summary>
        /// Fixed at construction; ReadOnly forces read-only access even when the property itself is
        /// writable.
        /// </summary>
        private readonly MonOpcUaPropertyAccessMode _accessMode;

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="nodeManager"> The node manager. </param>
        /// <param name="parent"> The parent node state. </param>
        /// <param name="runtimeObject"> Property runtime object. </param>
        /// <param name="accessMode"> Access mode. </param>
        public MonOpcUaObjectProperty(MonOpcUaNodeManager nodeManager,
            NodeState parent,
            MonRuntimeObjectProperty runtimeObject,
            MonOpcUaPropertyAccessMode accessMode)
            : base(nodeManager, parent, runtimeObject)
        {
            _accessMode = accessMode;

            // Client writes are routed to CustomWriteValue, which handles the access checks and
            // the runtime SetValue.
            OnWriteValue = CustomWriteValue;

            RuntimeObject.ValueChanged += RuntimeObjectOnValueChanged;
        }

        /// <summary>
        /// Handles the runtime object value changed.
        /// </summary>
        public void RuntimeObjectOnValueChanged(object sender, MonRuntimePropertyValueChangedArgs e)
        {
            // Runtime events may arrive on any thread, so node fields change only under the node
            // manager lock.
            lock (NodeManager.Lock)
                {
                Timestamp = e.UtcTime;
                Value = ConvertTo(e.ActualValue);

                // Every pushed change resets the status to Good, along with the event's timestamp.
                StatusCode = StatusCodes.Good;

                // Clearing the change masks reports the update to subscribed clients.
                ClearChangeMasks(NodeManager.SystemContext, false);
            }
        }

        protected override void CleanCore()
        {
            base.CleanCore();

            RuntimeObject.ValueChanged -= RuntimeObjectOnValueChanged;
        }

        protected override void UpdateAttributesCore(ISystemContext systemContext)
        {
            lock (NodeManager.Lock)
                {
                ValueRank = ValueRanks.Scalar;
                DataType = MonOpcUaUtils.GetOpcUaDataTypeId(RuntimeObject.ObjectType);
                Value = ConvertTo(RuntimeObject.GetActualValue());

                StatusCode = StatusCodes.Good;

                // Either condition alone makes the node read-only; write access needs a
                // non-ReadOnly mode and a writable property.
                if (_accessMode == MonOpcUaPropertyAccessMode.ReadOnly || RuntimeObject.IsReadOnly) {
                    // Only allow reads
                    int accessLevel = AccessLevels.CurrentRead;
                    UserAccessLevel = (byte)accessLevel;
                    AccessLevel = (byte)accessLevel;
                }
                else {
                    // Allow client user program to read/write
                    int accessLevel = AccessLevels.CurrentRead | AccessLevels.CurrentWrite;
                    UserAccessLevel = (byte)accessLevel;
                    AccessLevel = (byte)accessLevel;
                }

                ClearChangeMasks(systemContext, false);
            }
        }

        /// <summary>
        /// Converts source value to OPC UA value.
        /// </summary>
        private object ConvertTo(object sourceValue)
        {
            // Example: an enum member whose underlying value is 3 is published as 3L; other types
            // pass through unchanged.
            if (RuntimeObject.ObjectType.IsEnum)
                return Convert.ToInt64(sourceValue);
            return sourceValue;
        }

        private ServiceResult CustomWriteValue(
            ISystemContext context,
            NodeState node,
            NumericRange indexRange,
            QualifiedName dataEncoding,
            ref object value,
            ref StatusCode statusCode,
            ref DateTime timestamp)
        {
            // Anonymous sessions must pass the OPC UA manager's AllowAnonymousServerObjectsAccess
            // setting before the per-user permission check runs.
            if (context.UserIdentity.TokenType == UserTokenType.Anonymous)
            {
                RuntimeObject.Owner.RuntimeContext.TryFindObject(
                    MonPathUtils.GetOpcUaManagerWeakPath(), out MonRuntimeOpcUaManager runtimeManager);
                runtimeManager.GetKnownState(MonRuntimeStateType.Origin, out MonOpcUaManagerPrototype opcUaState);
                if (!opcUaState.AllowAnonymousServerObjectsAccess) {
                    return new ServiceResult(StatusCodes.BadUserAccessDenied);
                }
            }

            // Check client access permission.
            if (MonOpcUaClientAccessUtils.ClientAccessChecksRequired(
                RuntimeObject.Owner.RuntimeContext,
                context.UserIdentity,
                out MonRuntimeUser user)
            ) {
                // Denied writes return BadUserAccessDenied without touching the runtime property.
                if (MonOpcUaClientAccessUtils.AccessIsDenied(
                    user,
                    this,
                    MonOpcUaClientAccessUtils.MonOpcUaClientOpType.Write)
                ) {
                    return new ServiceResult(StatusCodes.BadUserAccessDenied);
                }
            }

            // The lock is released inside try, and finally re-enters it, so the caller still holds
            // the lock on return even when SetValue throws.
            try
            {
                // Release the lock here to allow for other operations to be processed before calling SetValue.
                Monitor.Exit(NodeManager.Lock);

                // SetValue returns the stored value through the out parameter, so the value
                // reported back to the server is the one the runtime accepted.
                MonRuntimeValueStatus valueStatus = RuntimeObject.SetValue(value, out value);

                statusCode = valueStatus.ToOpcUaStatus();
                timestamp = DateTime.UtcNow;

                return new ServiceResult(statusCode);
            }
            catch (Exception e)
            {
                // Runtime exceptions are turned into a ServiceResultException carrying a mapped
                // service result.
                throw new ServiceResultException(MonOpcUaUtils.ToServiceResult(e));
            }
            finally
            {
                Monitor.Enter(NodeManager.Lock);
            }
        }

        /// <summary>
        /// Identifies the node by the property's runtime name.
        /// </summary>
        public override string TextId => RuntimeObject.Name;
    }
}
