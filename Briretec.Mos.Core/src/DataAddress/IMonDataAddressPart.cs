using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Core.DataAddress
{
    /// <summary>
    /// A tracked object that is a part of a data address; its object type is DataAddressPart.
    /// </summary>
    public interface IMonDataAddressPart : IMonCommonDataAddressPart, IMonSummaryTrackingObject
    {
    }
}
