/*
 * Typed value layer of the group actions. It fixes both id types to MonTextId and, after the empty
 * base ModifyItem, sets each item's data type and strictness when their Modify flags are on.
 */
using Briretec.Mos.Core.Common;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Transactions;

namespace Briretec.Mos.Core.GroupActions
{
    public abstract class MonTypedValueObjectGroupAction<TGroup, TItem, TPreparedSettings, TSettings> : MonGroupActionBase<MonTextId, TGroup, MonTextId, TItem, TPreparedSettings, TSettings>
        where TGroup : IMonContextDependent, IMonHierarchicalNode<TGroup>, IMonHierarchicalNode<TItem>, IMonUniqueObject<MonTextId> where TItem : IMonTrackingObject, IMonUniqueObject<MonTextId>, IMonTypedValueObject
        where TPreparedSettings : IMonPreparedGroupActionSettings<TSettings>
        where TSettings : IMonTypedValueObjectGroupActionSettings
    {
        public override void ModifyItem(TItem item, TPreparedSettings preparedSettings)
        {
            base.ModifyItem(item, preparedSettings);

            if (preparedSettings.Settings.ModifyDataType)
            {
                try
                {
                    // A failed data type write is caught and dropped, and the IsStrict change
                    // below still runs.
                    MonPropertyCallerInfo.Set(item, nameof(item.DataType), preparedSettings.Settings.DataType);
                }
                catch
                {
                    // ignored
                }
            }

            if (preparedSettings.Settings.ModifyIsStrict)
            {
                MonPropertyCallerInfo.Set(item, nameof(item.IsStrict), preparedSettings.Settings.IsStrict);
            }
        }
    }
}
