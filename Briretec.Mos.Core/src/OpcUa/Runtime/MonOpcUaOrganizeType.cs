using Briretec.Mos.Core.Metadata;

namespace Briretec.Mos.Core.OpcUa.Runtime
{
    /// <summary>
    /// OPC UA Organization types of <see cref="IMonRuntimeOpcUaOrganize"/>
    /// </summary>
    /// <remarks>To display an object node as a variable or object, add a configuration setting to this node.</remarks>
    public enum MonOpcUaOrganizeType : long
    {
        /// <summary>
        /// The object node will be represented as BaseObjectType 
        /// </summary>
        Folder,

        /// <summary>
        /// The object node will be represented as FolderType 
        /// </summary>
        Structure
    }
}
