namespace Briretec.Mos.Core.Runtime.OpcUa
{
    /// <summary>
    /// A folder node of the address space that stands for a runtime group (browsed before the
    /// properties and variables of its parent).
    /// </summary>
    public interface IMonOpcUaOrganize : IMonOpcUaNode
    {
    }
}
