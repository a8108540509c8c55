using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Core.OpcUa
{
    /// <summary>
    /// The prototype of an OPC UA alias rule.
    /// </summary>
    public interface IMonOpcUaAliasPrototype : IMonObjectPrototype, IMonCommonOpcUaAlias
    {
    }
}
