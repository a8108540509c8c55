// Plain in-process stand-in for the OPC UA stack: collects the references of a node that match a
// browse (reference type with or without subtypes, direction, browse name) and hands them out in order.
using System.Collections.Generic;

namespace Opc.Ua
{
    public class NodeBrowser : INodeBrowser
    {
        private readonly List<IReference> _references = new List<IReference>();
        private int _position;

        public NodeBrowser(
            ISystemContext context,
            ViewDescription view,
            NodeId referenceType,
            bool includeSubtypes,
            BrowseDirection browseDirection,
            QualifiedName browseName,
            IEnumerable<IReference> additionalReferences,
            bool internalOnly)
        {
            ReferenceType = referenceType;
            IncludeSubtypes = includeSubtypes;
            BrowseDirection = browseDirection;
            BrowseName = browseName;

            if (additionalReferences != null && !internalOnly)
            {
                foreach (var reference in additionalReferences)
                {
                    if (IsRequired(reference.ReferenceTypeId, reference.IsInverse))
                    {
                        _references.Add(reference);
                    }
                }
            }
        }

        public NodeId ReferenceType { get; }

        public bool IncludeSubtypes { get; }

        public BrowseDirection BrowseDirection { get; }

        public QualifiedName BrowseName { get; }

        /// <summary>True when a reference of the type and direction belongs to this browse.</summary>
        public bool IsRequired(NodeId referenceType, bool isInverse)
        {
            if (isInverse && BrowseDirection == BrowseDirection.Forward)
            {
                return false;
            }

            if (!isInverse && BrowseDirection == BrowseDirection.Inverse)
            {
                return false;
            }

            return ReferenceTypeTree.Matches(referenceType, ReferenceType, IncludeSubtypes);
        }

        /// <summary>True when the target's browse name passes the browse name filter.</summary>
        public bool IsRequired(NodeState target) =>
            QualifiedName.IsNull(BrowseName) || target == null || target.BrowseName == BrowseName;

        public virtual void Add(IReference reference)
        {
            _references.Add(reference);
        }

        public virtual void Add(NodeId referenceTypeId, bool isInverse, NodeState target)
        {
            _references.Add(new NodeStateReference(referenceTypeId, isInverse, target));
        }

        public virtual void Add(NodeId referenceTypeId, bool isInverse, ExpandedNodeId targetId)
        {
            _references.Add(new NodeStateReference(referenceTypeId, isInverse, targetId));
        }

        public virtual IReference Next()
        {
            return _position < _references.Count ? _references[_position++] : null;
        }

        public void Dispose()
        {
            _references.Clear();
        }
    }
}
