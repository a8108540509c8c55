/*
 * Base for OPC UA variables backed by a runtime object, linking each node to its node manager and
 * runtime object. Derived classes fill attributes in UpdateAttributesCore and release event
 * subscriptions in CleanCore, which runs on both delete and dispose. Browsing returns the node's
 * references sorted by target text id, cut down for users denied Browse. Value reads by users
 * denied Read are blanked after the base read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Runtime.OpcUa.System;
using Briretec.Mos.Core.Utils;
using Opc.Ua;
using Opc.Ua.Server;

namespace Briretec.Mos.Core.Runtime.OpcUa.Variables {

    public abstract class MonOpcUaVariable<TRuntime> : BaseDataVariableState, IMonOpcUaVariable {

        public MonOpcUaNodeManager NodeManager { get; private set; }

        public TRuntime RuntimeObject { get; private set; }

        /// <summary>
        /// Untyped access that MonOpcUaClientAccessUtils uses to tell runtime objects from
        /// properties.
        /// </summary>
        public object UnknownRuntimeObject => RuntimeObject;

        public abstract string TextId {get;}

        protected abstract void UpdateAttributesCore(ISystemContext systemContext);

        public void UpdateAttributes(ISystemContext systemContext){

            // A null context is rejected here, so UpdateAttributesCore implementations can rely on
            // having one.
            if (systemContext == null) { throw new ArgumentNullException(nameof(systemContext)); }

            UpdateAttributesCore(systemContext);
        }

        protected MonOpcUaVariable(MonOpcUaNodeManager nodeManager, NodeState parent, TRuntime runtimeObject) : base(parent) {

            NodeManager = nodeManager ?? throw new ArgumentNullException(nameof(nodeManager));
            // The runtime object isn't null-checked here; derived constructors dereference it when
            // subscribing.
            RuntimeObject = runtimeObject;
            // The sampling interval floor is taken from the manager prototype at construction.
            MinimumSamplingInterval = NodeManager.OpcUaManagerPrototype.MinSamplingInterval;
            TypeDefinitionId = new Opc.Ua.NodeId(Opc.Ua.VariableTypes.BaseVariableType);
        }

        public override INodeBrowser CreateBrowser(ISystemContext context, ViewDescription view,
            NodeId referenceType, bool includeSubtypes, BrowseDirection browseDirection, QualifiedName browseName,
            IEnumerable<IReference> additionalReferences, bool internalOnly) {

            var parentBrowser = base.CreateBrowser(context, view, referenceType, includeSubtypes,
                browseDirection, browseName, additionalReferences, internalOnly);

            // Starts empty; PopulateStandardReferences fills it and returns the references that
            // still need ordering.
            var organizedByToAdd = new NodeBrowser(context, view, referenceType, includeSubtypes,
                browseDirection, browseName, additionalReferences, internalOnly);

            MonOpcUaUtils.PopulateStandardReferences(parentBrowser, organizedByToAdd, out var referencesToOrder);

            var userIdentity = ((ServerSystemContext)context)?.OperationContext?.UserIdentity;

            if (MonOpcUaClientAccessUtils.ClientAccessChecksRequired(NodeManager.RuntimeContext, userIdentity,
                out var user)) {

                if (MonOpcUaClientAccessUtils.AccessIsDenied(user, this,
                    MonOpcUaClientAccessUtils.MonOpcUaClientOpType.Browse)) {
                    
                    // A denied user gets the browser without the ordered references, holding only
                    // what PopulateStandardReferences added directly.
                    return organizedByToAdd;
                }
            }

            var orderedReferences = referencesToOrder
                .Select(x => {

                    // Every target must implement IMonOpcUaNode for this cast. The alphanumeric
                    // expression built from each target's TextId sets the browse order, and
                    // because List.Sort is not stable, equal keys may come back in any order.
                    var expr = MonAlphanumericExpression.GenerateFromString(((IMonOpcUaNode)x.Target).TextId);
                    return new {expr, Ref = x};
                })
                .ToList();

            orderedReferences.Sort((a, b) => a.expr.CompareTo(b.expr));
            orderedReferences.ForEach(x => organizedByToAdd.Add(x.Ref));

            return organizedByToAdd;
        }

        protected override void OnAfterDelete(ISystemContext context) {

            // Clean runs both here and in Dispose, so CleanCore overrides must tolerate a second
            // call. The tag and time-series overrides only remove handlers, and removing a handler
            // twice is harmless.
            Clean();

            base.OnAfterDelete(context);
        }

        public override void Dispose() {

            Clean();

            base.Dispose();
        }

        public override ServiceResult ReadAttribute(ISystemContext context, uint attributeId, NumericRange indexRange,
                QualifiedName dataEncoding, DataValue value) {

            var ret = base.ReadAttribute(context, attributeId, indexRange, dataEncoding, value);

            // Only Value reads from Read service requests are filtered here; subscription
            // notifications are filtered by MonMonitoredItem instead.
            if (attributeId == Attributes.Value && context is ServerSystemContext
                serverContext && serverContext.OperationContext != null && serverContext.OperationContext.RequestType == RequestType.Read) {

                var userIdentity = serverContext.UserIdentity;

                if (MonOpcUaClientAccessUtils.ClientAccessChecksRequired(
                    NodeManager.RuntimeContext, userIdentity, out var user)) {
                    
                    // The base read has already filled value. A denied user gets it blanked in
                    // place, while the returned result stays that of the base read.
                    MonOpcUaClientAccessUtils.CorrectValueStatus(user, this, value);
                }
            }

            return ret;
        }

        protected virtual void CleanCore() {
        }

        private void Clean() {

            CleanCore();
        }
    }
}
