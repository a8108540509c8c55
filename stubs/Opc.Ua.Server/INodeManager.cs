// Plain in-process stand-in for the OPC UA server library: a node manager as the master node manager
// and the monitored items see it.
using System.Collections.Generic;

namespace Opc.Ua.Server
{
    public interface INodeManager
    {
        IEnumerable<string> NamespaceUris { get; }

        void CreateAddressSpace(IDictionary<NodeId, IList<IReference>> externalReferences);

        void DeleteAddressSpace();

        /// <summary>The handle of a node of this manager, or null.</summary>
        object GetManagerHandle(NodeId nodeId);

        void AddReferences(IDictionary<NodeId, IList<IReference>> references);
    }
}
