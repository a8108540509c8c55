/*
 * Base class for OPC UA variable nodes backed by a runtime object. It subscribes to the object's
 * SnapshotChanged event at construction, unsubscribes in CleanCore and forwards each change to the
 * overridable SnapshotChangedCore. Browsing is the standard one unless ShouldBrowseProperties
 * returns false; in that case the standard references are kept and only method children are added,
 * ordered by their text ids. DoValueChanged copies batches of runtime values into the node under
 * the node manager lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Briretec.Mos.Core.Runtime.OpcUa.System;
using Briretec.Mos.Core.Tags.Runtime;


namespace Briretec.Mos.Core.Runtime.OpcUa.Variables
{
    public abstract class MonOpcUaDataSource<TUnderlyingVariable> : MonOpcUaVariable<TUnderlyingVariable>
        where TUnderlyingVariable : IMonRuntimeObject
    {
        protected MonOpcUaDataSource(MonOpcUaNodeManager nodeManager, Opc.Ua.NodeState parent, TUnderlyingVariable runtimeObject)
            : base(nodeManager, parent, runtimeObject)
        {
            // The subscription keeps this node referenced from the runtime object until CleanCore
            // removes it.
            RuntimeObject.SnapshotChanged += SnapshotChanged;
        }

        protected override void CleanCore()
        {
            base.CleanCore();
            RuntimeObject.SnapshotChanged -= SnapshotChanged;
        }

        protected abstract void CreateInstance(
            Opc.Ua.NodeState parent,
            TUnderlyingVariable runtimeObject, 
            string pathPrefix,
            string id,
            bool addToPredefinedNodes);
       

        protected abstract bool ShouldBrowseProperties(MonOpcUaNodeManager nodeManager);

        public override Opc.Ua.INodeBrowser CreateBrowser(
            Opc.Ua.ISystemContext context,
            Opc.Ua.ViewDescription view,
            Opc.Ua.NodeId referenceType,
            bool includeSubtypes,
            Opc.Ua.BrowseDirection browseDirection,
            Opc.Ua.QualifiedName browseName,
            IEnumerable<Opc.Ua.IReference> additionalReferences,
            bool internalOnly)
        {
            if (ShouldBrowseProperties(NodeManager))
            {
                return base.CreateBrowser(
                    context,
                    view,
                    referenceType,
                    includeSubtypes,
                    browseDirection,
                    browseName,
                    additionalReferences,
                    internalOnly);
            }

            // The base browser supplies the references, and the new empty browser receives only
            // the filtered set.
            var subBrowser = base.CreateBrowser(
                context,
                view,
                referenceType,
                includeSubtypes,
                browseDirection,
                browseName,
                additionalReferences,
                internalOnly);

            var browser = new Opc.Ua.NodeBrowser(
                context,
                view,
                referenceType,
                includeSubtypes,
                browseDirection,
                browseName,
                additionalReferences,
                internalOnly);
            
            // The standard references are copied into the new browser, and the remaining
            // references come back in pendingRefs.
            MonOpcUaUtils.PopulateStandardReferences(subBrowser, browser, out var pendingRefs);
            
            // Only targets of node class Method are kept; every other pending reference is
            // dropped. Each kept target is cast to IMonOpcUaNode to read its TextId.
            var refs = pendingRefs
                .Where(x=>x.Target.NodeClass == Opc.Ua.NodeClass.Method)
                .Select(x=>new {Expr = Utils.MonAlphanumericExpression.GenerateFromString(((IMonOpcUaNode)x.Target).TextId), Ref = x})
                .ToList();

            // List.Sort is not stable, so methods with equal keys can appear in any order.
            refs.Sort((a, b) => a.Expr.CompareTo(b.Expr));
            refs.ForEach(x=>browser.Add(x.Ref));

            return browser;
        }

        /// <summary>
        /// The id is read from the snapshot state on every access.
        /// </summary>
        public override string TextId => RuntimeObject.GetId(MonRuntimeStateType.Snapshot).ToString();

        /// <summary>
        /// States are applied in order, so the last one becomes the node value. ClearChangeMasks
        /// runs after each state so that every intermediate value is reported to monitored items.
        /// </summary>
        protected void DoValueChanged(MonDataSourceValuesChanged e)
        {
            if(e.SkipOpcUpdate)
            {
                return;
            }

            lock(NodeManager.Lock)
            {                               
                foreach(var state in e.Values)
                {                                        
                    Timestamp = state.UtcTime;
                    Value = state.ActualValue;
                    
                    // SpecifyKind only relabels the value without converting it; for example, a
                    // local 10:00 becomes 10:00 UTC.
                    if(Value is DateTime time && time.Kind != DateTimeKind.Utc)
                    {
                        Value = DateTime.SpecifyKind(time, DateTimeKind.Utc);
                    }

                    StatusCode = state.Status.ToOpcUaStatus();
                    ClearChangeMasks(NodeManager.SystemContext, false);
                }                
            }
        }


        protected virtual void SnapshotChangedCore(object sender, MonRuntimeObjectSnapshotChangedEventArgs e)
        {
        }

        /// <summary>
        /// Subclasses override SnapshotChangedCore, so the subscription added in the constructor
        /// and removed in CleanCore always uses this same method.
        /// </summary>
        private void SnapshotChanged(object sender, MonRuntimeObjectSnapshotChangedEventArgs e)
        {
            SnapshotChangedCore(sender, e);
        }
    }
}
