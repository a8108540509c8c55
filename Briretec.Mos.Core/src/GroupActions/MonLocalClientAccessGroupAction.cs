/*
 * Applies client permission changes to each item after the typed value changes of the base class.
 * With ResetPermissions set, every permission is cleared. Otherwise each prototype in
 * ClientPermissions names a role by path and sets that role's permissions on the item, creating
 * the entry when the item has none for that role. Roles not named by any prototype keep their
 * existing entries.
 */
using System;
using Briretec.Mos.Core.Common;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Security;
using Briretec.Mos.Core.Transactions;

namespace Briretec.Mos.Core.GroupActions
{
    public abstract class MonLocalClientAccessGroupAction<TGroup, TItem, TPreparedSettings, TSettings> : MonTypedValueObjectGroupAction<TGroup, TItem, TPreparedSettings, TSettings>
        where TGroup : IMonContextDependent, IMonHierarchicalNode<TGroup>, IMonHierarchicalNode<TItem>, IMonUniqueObject<MonTextId> where TItem : IMonLocalClientAccessObject, IMonUniqueObject<MonTextId>, IMonTypedValueObject
        where TPreparedSettings : IMonPreparedGroupActionSettings<TSettings>
        where TSettings : IMonClientPermissionGroupActionSettings, IMonTypedValueObjectGroupActionSettings
    {
        public override void ModifyItem(TItem item, TPreparedSettings preparedSettings)
        {
            base.ModifyItem(item, preparedSettings);

            if (preparedSettings.Settings.ModifyPermissions)
            {
                try
                {
                    if (preparedSettings.Settings.ResetPermissions)
                    {
                        item.ClearPermissions();
                    }
                    else if (preparedSettings.Settings.ClientPermissions != null)
                    {
                        foreach (var prototype in preparedSettings.Settings.ClientPermissions)
                        {
                            // The role is looked up by a similar path in the item's context. A
                            // missing role throws, and the outer catch drops the exception, which
                            // ends the loop for this item: earlier prototypes stay applied and
                            // later ones are skipped.
                            MonRole? role = MonPathUtils.FindSimilarObject<MonRole>(prototype.RolePath, item.Context);
                            if (role == null)
                            {
                                string message = string.Format(Resources.ImportCsv_UnableToFindRole, MonPathUtils.LastId(prototype.RolePath));
                                throw new InvalidOperationException(message);
                            }

                            // Entries are keyed by the role's stamp id; a null Collection makes
                            // info null, so a new permission entry is created.
                            MonLocalClientAccessInfo? info = item.Collection?.GetItemById(MonStampId.CreateFrom(role));
                            if (info == null)
                            {
                                // The new entry from CreatePermission gets its Permissions set in
                                // the same step.
                                MonPropertyCallerInfo.Set(item.CreatePermission(role), nameof(MonLocalClientAccessInfo.Permissions), prototype.Permissions);
                            }
                            else
                            {
                                MonPropertyCallerInfo.Set(info, nameof(MonLocalClientAccessInfo.Permissions), prototype.Permissions);
                            }
                        }
                    }
                }
                catch
                {
                    // ignored
                }
            }
        }
    }
}
