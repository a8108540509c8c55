/*
 * Adds a history access rights change for history objects. ModifyItem first runs the base
 * converter group action and then, when ModifyHistoryAccessRights is on, writes
 * HistoryAccessRights through MonPropertyCallerInfo.
 */
using Briretec.Mos.Core.Common;
using Briretec.Mos.Core.Common.History;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Security;
using Briretec.Mos.Core.Transactions;

namespace Briretec.Mos.Core.GroupActions
{
    public abstract class MonHistoryObjectGroupAction<TGroup, TItem, TPreparedSettings, TSettings> : MonConverterGroupAction<TGroup, TItem, TPreparedSettings, TSettings>
        where TGroup : IMonContextDependent, IMonHierarchicalNode<TGroup>, IMonHierarchicalNode<TItem>, IMonUniqueObject<MonTextId> where TItem : IMonHistoryObject, IMonValueConverterOwner, IMonLocalClientAccessObject, IMonUniqueObject<MonTextId>, IMonTypedValueObject
        where TPreparedSettings : IMonPreparedGroupActionSettings<TSettings>
        where TSettings : IMonHistoryObjectGroupActionSettings, IMonValueConverterGroupActionSettings, IMonClientPermissionGroupActionSettings, IMonTypedValueObjectGroupActionSettings
    {
        public override void ModifyItem(TItem item, TPreparedSettings preparedSettings)
        {
            base.ModifyItem(item, preparedSettings);

            if (preparedSettings.Settings.ModifyHistoryAccessRights)
            {
                // An exception from the write is caught and dropped, so ModifyItem returns
                // normally and overriding classes still run their own changes after calling base.
                try
                {
                    MonPropertyCallerInfo.Set(item, nameof(item.HistoryAccessRights), preparedSettings.Settings.HistoryAccessRights);
                }
                catch
                {
                    // ignored
                }
            }
        }
    }
}
