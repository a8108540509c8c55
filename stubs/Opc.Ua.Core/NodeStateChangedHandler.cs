// Plain in-process stand-in for the OPC UA stack: reports the changes of a node state when its change
// masks are cleared (the monitored items of the node listen to it).
namespace Opc.Ua
{
    internal delegate void NodeStateChangedHandler(ISystemContext context, NodeState node, NodeStateChangeMasks changes);
}
