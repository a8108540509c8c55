/*
 * Mirrors a runtime group as an OPC UA folder node and keeps its child nodes in step with the
 * group. The constructor subscribes to the group's structure and id-change events. The handlers
 * then create, replace or delete child nodes in the node manager while holding the manager's lock.
 * Child node ids are the parent identifier, a dot and the child's text id, in the manager's
 * namespace. Browsing may first filter references by user access, then returns them as groups,
 * then properties (only when allowed), then variables. The handlers stay subscribed until the node
 * is deleted or disposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Core.OpcUa.Runtime;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Runtime.OpcUa.System;
using Briretec.Mos.Core.Runtime.OpcUa.Variables;
using Briretec.Mos.Core.Security.Runtime;
using Opc.Ua;
using Opc.Ua.Server;

namespace Briretec.Mos.Core.Runtime.OpcUa
{
    /// <summary>
    /// Children that are not organizing groups are cast to TUnderlyingVariable before they reach
    /// the variable-creation callback.
    /// </summary>
    public class MonOpcUaOrganize<TUnderlyingVariable> : FolderState, IMonOpcUaOrganize
        where TUnderlyingVariable: IMonRuntimeObject
    {
        /// <summary>
        /// When set, every handler ignores children this predicate rejects; when null, every child
        /// is handled.
        /// </summary>
        [CanBeNull] private readonly Func<IMonRuntimeObject, bool> _childFilter;
        /// <summary>
        /// Receives the parent node, the runtime object, the parent id text, the child id text and
        /// a flag. It may be null, in which case no variable children are created and Detach
        /// ignores non-group children.
        /// </summary>
        private readonly Action<NodeState, TUnderlyingVariable, string, string, bool> _createVariableAction;
        /// <summary>
        /// Asked on each browse whether property nodes are listed; a null function means they never
        /// are.
        /// </summary>
        private readonly Func<MonOpcUaNodeManager, bool> _browsePropertiesFunc;

        /// <summary>
        /// Because the group's events hold delegates to this instance, the subscriptions keep it
        /// reachable until Clean runs from delete or dispose.
        /// </summary>
        public MonOpcUaOrganize([NotNull] MonOpcUaNodeManager nodeManager, NodeState parent, [NotNull] IMonRuntimeOpcUaOrganize group, [CanBeNull] Func<IMonRuntimeObject, bool> childFilter, Action<NodeState, TUnderlyingVariable, string, string, bool> createVariableAction, Func<MonOpcUaNodeManager, bool> browsePropertiesFunc)
            : base(parent)
        {
            NodeManager = nodeManager ?? throw new ArgumentNullException(nameof(nodeManager));
            RuntimeGroup = group ?? throw new ArgumentNullException(nameof(@group));
            _childFilter = childFilter;
            _createVariableAction = createVariableAction;
            _browsePropertiesFunc = browsePropertiesFunc;

            RuntimeGroup.StructureChanged += GroupStructureChanged;
            RuntimeGroup.ChildIdChanging += OnChildIdChanging;
            RuntimeGroup.ChildIdChanged += OnChildIdChanged;
        }

        /// <summary>
        /// Runs before a rename and deletes the node stored under the old id, so that
        /// OnChildIdChanged can build it again under the new one. For example, parent "Plant.Line1"
        /// and old text "Pump" give "Plant.Line1.Pump". An id that is not a MonTextId makes the
        /// cast throw.
        /// </summary>
        private void OnChildIdChanging(object sender, MonObjectIdChangedEventArgs e)
        {
            if(_childFilter != null && !_childFilter(e.Object))
                return;

            // Taking the manager's lock keeps the lookup and deletion from interleaving with other
            // code that holds the same lock.
            lock (NodeManager.Lock)
            {
                var id = NodeId.Identifier.ToString();

                var oldId = (MonTextId) e.OldId;
                var oldChildNodeId = new NodeId(id + "." + oldId.Text, NodeManager.NamespaceIndex);

                if(NodeManager.TryGetNodeState(oldChildNodeId, out NodeState childNodeState))
                    NodeManager.DeleteNode(childNodeState);
            }
        }

        /// <summary>
        /// If the new id already holds a node that wraps this same runtime object, nothing changes.
        /// Any other node there is deleted, and the child is rebuilt: a group gets a whole
        /// hierarchy, a TUnderlyingVariable goes through the callback, and any other type gets no
        /// node.
        /// </summary>
        private void OnChildIdChanged(object sender, MonObjectIdChangedEventArgs e)
        {
            if (_childFilter != null && !_childFilter(e.Object))
                return;

            lock (NodeManager.Lock)
            {
                var id = NodeId.Identifier.ToString();

                var newId = (MonTextId) e.NewId;
                var newChildNodeId = new NodeId(id + "." + newId.Text, NodeManager.NamespaceIndex);

                if (NodeManager.TryGetNodeState(newChildNodeId, out NodeState childNodeState))
                {
                    if (childNodeState is IMonOpcUaNode opcUaNode && opcUaNode.UnknownRuntimeObject == e.Object)
                        return;

                    NodeManager.DeleteNode(childNodeState);
                }

                if (e.Object is IMonRuntimeOpcUaOrganize opcUaOrganize)
                    NodeManager.CreateUaHierarchy(this, opcUaOrganize, id, newId.Text, _createVariableAction, _browsePropertiesFunc, true);
                else if (e.Object is TUnderlyingVariable underlyingVariable)
                    _createVariableAction?.Invoke(this, underlyingVariable, id, newId.Text, true);
            }
        }

        public override INodeBrowser CreateBrowser(ISystemContext context, ViewDescription view, NodeId referenceType, bool includeSubtypes, BrowseDirection browseDirection, QualifiedName browseName, IEnumerable<IReference> additionalReferences, bool internalOnly)
        {
            // The base browser is only a source. PopulateStandardReferences fills the new browser
            // and hands back the references that the rest of this method reorders.
            var originalBrowser = base.CreateBrowser(context, view, referenceType, includeSubtypes, browseDirection, browseName, additionalReferences, internalOnly);
            var browser = new NodeBrowser(context, view, referenceType, includeSubtypes, browseDirection, browseName, additionalReferences, internalOnly);
            MonOpcUaUtils.PopulateStandardReferences(originalBrowser, browser, out var sourceReferences);

            // A context that is not a ServerSystemContext makes the cast throw. A null context
            // leaves the identity null.
            var userIdentity = ((ServerSystemContext) context)?.OperationContext?.UserIdentity;
            var mustShowProperties = _browsePropertiesFunc != null && _browsePropertiesFunc(NodeManager);

            // Do not perform additional security checks unless required by context
            IList<NodeStateReference> orderingStageReferences;
            if(MonOpcUaClientAccessUtils.ClientAccessChecksRequired(RuntimeGroup.RuntimeContext, userIdentity, out var user))
                orderingStageReferences = sourceReferences.Where(x => !MonOpcUaClientAccessUtils.AccessIsDenied(user, (IMonOpcUaNode) x.Target, MonOpcUaClientAccessUtils.MonOpcUaClientOpType.Browse)).ToList();
            else
                orderingStageReferences = sourceReferences;


            var references = new List<Tuple<MonAlphanumericExpression, NodeStateReference>>();
            var properties = new List<Tuple<MonAlphanumericExpression, NodeStateReference>>();
            var variables = new List<Tuple<MonAlphanumericExpression, NodeStateReference>>();

            // Filter out entries that are properties and sort them by id
            foreach (var reference in orderingStageReferences)
            {
                var node = (IMonOpcUaNode) reference.Target;

                // Groups are checked first, so a target that is both a group and a variable is
                // listed as a group. Targets that match none of the three kinds are left out of
                // the result.
                if (reference.Target is IMonOpcUaOrganize)
                {
                    var idExp = MonAlphanumericExpression.GenerateFromString(node.TextId);
                    references.Add(new Tuple<MonAlphanumericExpression, NodeStateReference>(idExp, reference));
                    continue;
                }

                // Hidden properties still hit continue, so they never fall through to the variable
                // check.
                if (reference.Target is MonOpcUaObjectProperty)
                {
                    if (mustShowProperties)
                    {
                        var idExp = MonAlphanumericExpression.GenerateFromString(node.TextId);
                        properties.Add(new Tuple<MonAlphanumericExpression, NodeStateReference>(idExp, reference));
                    }
                    continue;
                }

                if (reference.Target is IMonOpcUaVariable)
                {
                    var idExp = MonAlphanumericExpression.GenerateFromString(node.TextId);
                    variables.Add(new Tuple<MonAlphanumericExpression, NodeStateReference>(idExp, reference));
                }
            }

            // Sort each list accordingly
            references.Sort((a, b) => a.Item1.CompareTo(b.Item1));
            // List.Sort is not stable, so entries with equal expressions may come out in either
            // order.
            properties.Sort((a, b) => a.Item1.CompareTo(b.Item1));
            variables.Sort((a, b) => a.Item1.CompareTo(b.Item1));

            // Re-fill the browser
            references.ForEach(x => browser.Add(x.Item2));
            // Appending the lists in this order puts folders before properties and variables,
            // whatever their ids.
            properties.ForEach(x => browser.Add(x.Item2));
            variables.ForEach(x => browser.Add(x.Item2));

            return browser;
        }

        /// <summary>
        /// Removing a handler that is not attached does nothing, so a run after delete followed by
        /// one from dispose has no further effect.
        /// </summary>
        private void Clean()
        {
            // remove event handlers
            RuntimeGroup.ChildIdChanged -= OnChildIdChanged;
            RuntimeGroup.ChildIdChanging -= OnChildIdChanging;
            RuntimeGroup.StructureChanged -= GroupStructureChanged;
        }

        protected override void OnAfterDelete(ISystemContext context)
        {
            // Handlers are removed before the base delete, so group events stop reaching this
            // node.
            Clean();
            base.OnAfterDelete(context);
        }

        protected override void Dispose(bool disposing)
        {
            Clean();
            base.Dispose(disposing);
        }



        private void GroupStructureChanged(object sender, MonRuntimeStructureChangedArgs e)
        {
            if(_childFilter != null && !_childFilter(e.Child))
                return;

            lock (NodeManager.Lock)
            {
                switch (e.Mode)
                {
                    case MonRuntimeStructureChangedMode.Attach: // Create, or replace
                        // isRoot is true only when walking up the parents finds no element whose
                        // IsRoot is set, and nodes are created only when such an ancestor exists.
                        // A parent along the walk that is not an IMonRuntimeObject throws.
                        var isRoot = MonTreeUtils.FindParent<IMonRuntimeHierarchy>((IMonRuntimeHierarchy) e.Child, x => x is IMonRuntimeObject runtimeObject ? runtimeObject.Parent : throw new InvalidOperationException(nameof(x)), x => x.IsRoot) == null;
                        var id = NodeId.Identifier.ToString();

                        if (!isRoot)
                        {
                            var idChild = e.Child.GetId(MonRuntimeStateType.Current).ToString();
                            // The progress scope from the event's reporter covers only the
                            // creation, and it ends when the using block exits.
                            using (NodeManager.BeginProgressInform(e.Reporter))
                            {
                                if (e.Child is IMonRuntimeOpcUaOrganize opcUaOrganize)
                                    NodeManager.CreateUaHierarchy(this, opcUaOrganize, id, idChild, _createVariableAction, _browsePropertiesFunc, true);
                                else
                                    _createVariableAction?.Invoke(this, (TUnderlyingVariable) e.Child, id, idChild, true);
                            }
                        }
                        break;
                    case MonRuntimeStructureChangedMode.Detach: // Remove
                        // A non-group child with no callback never received a node, so there is
                        // nothing to remove.
                        if (!(e.Child is IMonRuntimeOpcUaOrganize) && _createVariableAction == null)
                            break;
                        var parentId = NodeId.Identifier.ToString();
                        var childId = (MonTextId) e.Child.GetId(MonRuntimeStateType.Current);
                        var childNodeId = new NodeId(parentId + "." + childId.Text, NodeManager.NamespaceIndex);

                        using (NodeManager.BeginProgressInform(e.Reporter))
                        {
                            // If nothing is found under the computed id, the direct children are
                            // scanned for one that wraps this runtime object by reference.
                            if (!NodeManager.TryGetNodeState(childNodeId, out NodeState childNodeState))
                            {
                                var children = new List<BaseInstanceState>();
                                GetChildren(NodeManager.SystemContext, children);
                                childNodeState = children.OfType<IMonOpcUaNode>().FirstOrDefault(x => x.UnknownRuntimeObject == e.Child) as NodeState;
                            }

                            if (childNodeState != null)
                                NodeManager.DeleteNode(childNodeState);
                        }
                        break;
                    default:
                        // The lock statement releases the manager's lock even when this throws.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        protected MonOpcUaNodeManager NodeManager { get; private set; }
        public IMonRuntimeOpcUaOrganize RuntimeGroup { get; private set; }
        /// <summary>
        /// Handlers compare this against event objects by reference to decide whether an existing
        /// node already represents a child.
        /// </summary>
        public object UnknownRuntimeObject => RuntimeGroup;

        /// <summary>
        /// Read on each browse of the parent to build the sort key, so it follows the group's
        /// current id.
        /// </summary>
        public string TextId => RuntimeGroup.GetId(MonRuntimeStateType.Current).ToString();
    }
}
