// Plain in-process stand-in for the OPC UA stack: the context node states are read, written and
// browsed in.
namespace Opc.Ua
{
    public interface ISystemContext
    {
        /// <summary>The user the current operation runs for; null outside a session.</summary>
        IUserIdentity UserIdentity { get; }

        NamespaceTable NamespaceUris { get; }
    }
}
