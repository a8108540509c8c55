using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Core.OpcUa
{
    /// <summary>
    /// An alias rule of the OPC UA manager, named by its numeric id.
    /// </summary>
    public interface IMonOpcUaAlias : IMonCommonOpcUaAlias, IMonUniqueObject<MonNumericId>, IMonTrackingObject
    {
    }
}
