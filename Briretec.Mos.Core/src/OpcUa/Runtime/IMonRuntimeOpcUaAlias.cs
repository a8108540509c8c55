using Briretec.Mos.Core.Runtime;

namespace Briretec.Mos.Core.OpcUa.Runtime
{
    /// <summary>
    /// The runtime form of an OPC UA alias rule.
    /// </summary>
    public interface IMonRuntimeOpcUaAlias : IMonRuntimeObject
    {
    }
}
