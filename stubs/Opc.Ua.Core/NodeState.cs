// Plain in-process stand-in for the OPC UA stack: a node of the address space held in memory, with
// its attributes, children and references. Changes are collected in change masks and reported to the
// node's monitored items when ClearChangeMasks is called.
using System;
using System.Collections.Generic;

namespace Opc.Ua
{
    public abstract class NodeState : IDisposable
    {
        private NodeId _nodeId;
        private QualifiedName _browseName;
        private LocalizedText _displayName;
        private LocalizedText _description;
        private List<BaseInstanceState> _children;
        private List<IReference> _references;

        protected NodeState(NodeClass nodeClass)
        {
            NodeClass = nodeClass;
        }

        /// <summary>Raised by ClearChangeMasks with the changes collected since the last call.</summary>
        internal event NodeStateChangedHandler StateChanged;

        internal NodeStateChangeMasks ChangeMasks { get; set; }

        public NodeClass NodeClass { get; }

        public NodeId NodeId
        {
            get => _nodeId;
            set
            {
                _nodeId = value;
                ChangeMasks |= NodeStateChangeMasks.NonValue;
            }
        }

        public QualifiedName BrowseName
        {
            get => _browseName;
            set
            {
                _browseName = value;
                ChangeMasks |= NodeStateChangeMasks.NonValue;
            }
        }

        public LocalizedText DisplayName
        {
            get => _displayName;
            set
            {
                _displayName = value;
                ChangeMasks |= NodeStateChangeMasks.NonValue;
            }
        }

        public LocalizedText Description
        {
            get => _description;
            set
            {
                _description = value;
                ChangeMasks |= NodeStateChangeMasks.NonValue;
            }
        }

        #region Children and references

        /// <summary>Adds a child; a child without a reference type is a component of this node.</summary>
        public void AddChild(BaseInstanceState child)
        {
            if (child == null)
            {
                throw new ArgumentNullException(nameof(child));
            }

            if (!ReferenceEquals(child.Parent, this))
            {
                child.Parent = this;
            }

            if (NodeId.IsNull(child.ReferenceTypeId))
            {
                child.ReferenceTypeId = ReferenceTypeIds.HasComponent;
            }

            _children ??= new List<BaseInstanceState>();
            _children.Add(child);
            ChangeMasks |= NodeStateChangeMasks.Children;
        }

        public void RemoveChild(BaseInstanceState child)
        {
            if (_children != null && _children.Remove(child))
            {
                ChangeMasks |= NodeStateChangeMasks.Children;
            }
        }

        public virtual void GetChildren(ISystemContext context, IList<BaseInstanceState> children)
        {
            if (_children != null)
            {
                foreach (var child in _children)
                {
                    children.Add(child);
                }
            }
        }

        public BaseInstanceState FindChild(ISystemContext context, QualifiedName browseName)
        {
            if (QualifiedName.IsNull(browseName))
            {
                return null;
            }

            var children = new List<BaseInstanceState>();
            GetChildren(context, children);

            foreach (var child in children)
            {
                if (child.BrowseName == browseName)
                {
                    return child;
                }
            }

            return null;
        }

        public void AddReference(NodeId referenceTypeId, bool isInverse, ExpandedNodeId targetId)
        {
            _references ??= new List<IReference>();

            foreach (var existing in _references)
            {
                if (existing.ReferenceTypeId == referenceTypeId && existing.IsInverse == isInverse && Equals(existing.TargetId, targetId))
                {
                    return;
                }
            }

            _references.Add(new NodeStateReference(referenceTypeId, isInverse, targetId));
            ChangeMasks |= NodeStateChangeMasks.References;
        }

        internal bool RemoveReference(NodeId referenceTypeId, bool isInverse, ExpandedNodeId targetId)
        {
            var removed = _references != null && _references.RemoveAll(r =>
                r.ReferenceTypeId == referenceTypeId && r.IsInverse == isInverse && Equals(r.TargetId, targetId)) > 0;

            if (removed)
            {
                ChangeMasks |= NodeStateChangeMasks.References;
            }

            return removed;
        }

        internal IEnumerable<IReference> GetReferences() => (IEnumerable<IReference>)_references ?? Array.Empty<IReference>();

        #endregion

        #region Browse

        public virtual INodeBrowser CreateBrowser(
            ISystemContext context,
            ViewDescription view,
            NodeId referenceType,
            bool includeSubtypes,
            BrowseDirection browseDirection,
            QualifiedName browseName,
            IEnumerable<IReference> additionalReferences,
            bool internalOnly)
        {
            var browser = new NodeBrowser(context, view, referenceType, includeSubtypes, browseDirection, browseName,
                additionalReferences, internalOnly);

            PopulateBrowser(context, browser);

            return browser;
        }

        /// <summary>Adds the children (forward references) and the stored references the browse asks for.</summary>
        protected virtual void PopulateBrowser(ISystemContext context, NodeBrowser browser)
        {
            var children = new List<BaseInstanceState>();
            GetChildren(context, children);

            foreach (var child in children)
            {
                if (browser.IsRequired(child.ReferenceTypeId, false) && browser.IsRequired(child))
                {
                    browser.Add(child.ReferenceTypeId, false, child);
                }
            }

            foreach (var reference in GetReferences())
            {
                if (browser.IsRequired(reference.ReferenceTypeId, reference.IsInverse))
                {
                    browser.Add(reference);
                }
            }
        }

        #endregion

        #region Attributes

        /// <summary>Reads one attribute into value; a bad result also leaves its code in value.StatusCode.</summary>
        public virtual ServiceResult ReadAttribute(ISystemContext context, uint attributeId, NumericRange indexRange,
            QualifiedName dataEncoding, DataValue value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            ServiceResult result;
            object attributeValue = null;

            if (attributeId == Attributes.Value)
            {
                StatusCode statusCode = StatusCodes.Good;
                var timestamp = DateTime.MinValue;

                result = ReadValueAttribute(context, indexRange, dataEncoding, ref attributeValue, ref statusCode, ref timestamp);

                if (ServiceResult.IsGood(result))
                {
                    value.Value = attributeValue;
                    value.StatusCode = statusCode;
                    value.SourceTimestamp = timestamp;
                    return ServiceResult.Good;
                }
            }
            else
            {
                result = ReadNonValueAttribute(context, attributeId, ref attributeValue);

                if (ServiceResult.IsGood(result))
                {
                    value.Value = attributeValue;
                    value.StatusCode = StatusCodes.Good;
                    return ServiceResult.Good;
                }
            }

            value.Value = null;
            value.StatusCode = result.StatusCode;
            return result;
        }

        protected virtual ServiceResult ReadNonValueAttribute(ISystemContext context, uint attributeId, ref object value)
        {
            switch (attributeId)
            {
                case Attributes.NodeId: value = NodeId; return ServiceResult.Good;
                case Attributes.NodeClass: value = (int)NodeClass; return ServiceResult.Good;
                case Attributes.BrowseName: value = BrowseName; return ServiceResult.Good;
                case Attributes.DisplayName: value = DisplayName; return ServiceResult.Good;
                case Attributes.Description: value = Description; return ServiceResult.Good;
                case Attributes.WriteMask:
                case Attributes.UserWriteMask: value = 0u; return ServiceResult.Good;
                default: return StatusCodes.BadAttributeIdInvalid;
            }
        }

        protected virtual ServiceResult ReadValueAttribute(ISystemContext context, NumericRange indexRange,
            QualifiedName dataEncoding, ref object value, ref StatusCode statusCode, ref DateTime timestamp)
        {
            return StatusCodes.BadAttributeIdInvalid;
        }

        /// <summary>Writes one attribute; only variable values are writable.</summary>
        public virtual ServiceResult WriteAttribute(ISystemContext context, uint attributeId, NumericRange indexRange, DataValue value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            if (attributeId == Attributes.Value)
            {
                return WriteValueAttribute(context, indexRange, value);
            }

            return Attributes.IsValid(NodeClass, attributeId) ? StatusCodes.BadNotWritable : StatusCodes.BadAttributeIdInvalid;
        }

        protected virtual ServiceResult WriteValueAttribute(ISystemContext context, NumericRange indexRange, DataValue value)
        {
            return StatusCodes.BadAttributeIdInvalid;
        }

        /// <summary>Sets the status of the node's values (its own and its children's).</summary>
        public virtual void SetStatusCode(ISystemContext context, StatusCode statusCode, DateTime timestamp)
        {
            var children = new List<BaseInstanceState>();
            GetChildren(context, children);

            foreach (var child in children)
            {
                child.SetStatusCode(context, statusCode, timestamp);
            }
        }

        #endregion

        #region Change notification and lifetime

        /// <summary>Reports the changes collected so far (children first) and clears them.</summary>
        public virtual void ClearChangeMasks(ISystemContext context, bool includeChildren)
        {
            if (includeChildren)
            {
                var children = new List<BaseInstanceState>();
                GetChildren(context, children);

                foreach (var child in children)
                {
                    child.ClearChangeMasks(context, true);
                }
            }

            var changes = ChangeMasks;

            if (changes != NodeStateChangeMasks.None)
            {
                ChangeMasks = NodeStateChangeMasks.None;
                StateChanged?.Invoke(context, this, changes);
            }
        }

        /// <summary>Deletes the node and its children: reports the deletion and calls OnAfterDelete.</summary>
        public virtual void Delete(ISystemContext context)
        {
            var children = new List<BaseInstanceState>();
            GetChildren(context, children);

            foreach (var child in children)
            {
                child.Delete(context);
            }

            ChangeMasks |= NodeStateChangeMasks.Deleted;
            ClearChangeMasks(context, false);
            OnAfterDelete(context);
        }

        protected virtual void OnAfterDelete(ISystemContext context)
        {
        }

        public virtual void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        #endregion

        public override string ToString() => DisplayName?.Text ?? BrowseName?.Name ?? NodeId?.ToString() ?? base.ToString();
    }
}
