using System.ComponentModel;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.Collections;
using Briretec.Mos.Core.Scripts;

namespace Briretec.Mos.Core.GroupActions
{
    /// <summary>
    /// A trigger template of an expression group action: a group action adds a trigger with this
    /// ID to each expression it modifies.
    /// </summary>
    public interface IMonGroupActionExpressionTrigger : IMonCommonExpressionTrigger, IMonUniqueObject<MonTextId>,
        IMonIndexInfoProvider, INotifyPropertyChanged
    {
    }
}
