using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Runtime;

namespace Briretec.Mos.Core.OpcUa.Runtime
{
    /// <summary>
    /// Represents an OpcUaFolder/OpcUaStructure node
    /// </summary>
    public interface IMonRuntimeOpcUaOrganize : IMonRuntimeObject, IMonRuntimeHierarchy
    {
        /// <summary>
        /// Gets type of the OPC UA Organize node
        /// </summary>
        MonOpcUaOrganizeType OrganizeType { get; }
    }
}
