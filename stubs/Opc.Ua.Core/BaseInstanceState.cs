// Plain in-process stand-in for the OPC UA stack: a node that is an instance of a type and may have a
// parent (objects, variables, methods).
using System.Collections.Generic;

namespace Opc.Ua
{
    public abstract class BaseInstanceState : NodeState
    {
        private NodeId _referenceTypeId;
        private NodeId _typeDefinitionId;

        protected BaseInstanceState(NodeClass nodeClass, NodeState parent) : base(nodeClass)
        {
            Parent = parent;
        }

        public NodeState Parent { get; internal set; }

        /// <summary>The type of the reference from the parent to this node.</summary>
        public NodeId ReferenceTypeId
        {
            get => _referenceTypeId;
            set
            {
                _referenceTypeId = value;
                ChangeMasks |= NodeStateChangeMasks.References;
            }
        }

        public NodeId TypeDefinitionId
        {
            get => _typeDefinitionId;
            set
            {
                _typeDefinitionId = value;
                ChangeMasks |= NodeStateChangeMasks.References;
            }
        }

        /// <summary>Adds the type definition and the inverse reference to the parent.</summary>
        protected override void PopulateBrowser(ISystemContext context, NodeBrowser browser)
        {
            base.PopulateBrowser(context, browser);

            if (!NodeId.IsNull(TypeDefinitionId) && browser.IsRequired(ReferenceTypeIds.HasTypeDefinition, false))
            {
                browser.Add(ReferenceTypeIds.HasTypeDefinition, false, (ExpandedNodeId)TypeDefinitionId);
            }

            if (Parent != null && !NodeId.IsNull(ReferenceTypeId) && browser.IsRequired(ReferenceTypeId, true) &&
                browser.IsRequired(Parent))
            {
                browser.Add(ReferenceTypeId, true, Parent);
            }
        }
    }
}
