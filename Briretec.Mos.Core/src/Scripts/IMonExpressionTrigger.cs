using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.Collections;

namespace Briretec.Mos.Core.Scripts
{
    /// <summary>
    /// A trigger owned by an expression, named by its text id.
    /// </summary>
    public interface IMonExpressionTrigger : IMonCommonExpressionTrigger, IMonTextIdObject, IMonSummaryTrackingObject,
        IMonIndexInfoProvider, IMonNotifyPropertyChanging
    {
    }
}
