using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.Collections;

namespace Briretec.Mos.Core.Method
{
    /// <summary>
    /// An input or output argument of an expression's method, named by its text id.
    /// </summary>
    public interface IMonMethodArgument : IMonCommonMethodArgument, IMonTextIdObject, IMonSummaryTrackingObject,
        IMonIndexInfoProvider, IMonNotifyPropertyChanging
    {
    }
}
