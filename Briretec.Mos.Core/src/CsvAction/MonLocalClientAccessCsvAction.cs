/*
 * Adds the Permissions column to CSV import and export of items that carry per-role client access
 * permissions. The column holds entries made of a role text ID and a numeric permission value
 * joined by ROLE_PROPERTY_SEPARATOR, with each entry ended by ROLE_SEPARATOR, for example
 * "Operators:3;Viewers:1;". Import resolves each role through the security manager of the target
 * context, then sets or creates the item's permission for it. Export builds the same text from the
 * item's local permissions.
 */
using Briretec.Mos.Core.Common;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Security;
using System;
using System.Collections.Generic;
using System.Linq;
using Briretec.Mos.Core.Transactions;

namespace Briretec.Mos.Core.CsvAction
{
    public abstract class MonLocalClientAccessCsvAction<TTarget, TItem, TArgs, TCsvRecord>
        : MonTypedValueObjectCsvAction<TTarget, TItem, TArgs, TCsvRecord>
        where TTarget : IMonContextDependent
        where TItem : IMonLocalClientAccessObject, IMonTypedValueObject
        where TArgs : IMonCsvArgs
        where TCsvRecord : IMonCsvPermissionRecord, IMonCsvRecord, IMonCsvTypedValueObjectRecord
    {
        #region IMonCsvAction<TTarget> Members

        public const string ROLE_PROPERTY_SEPARATOR = ":";
        public const string ROLE_SEPARATOR = ";";

        protected override void ModifyItem(IMonContext target, TItem item, TArgs args, TCsvRecord record, bool isNewItem)
        {
            base.ModifyItem(target, item, args, record, isNewItem);

            // Called only for existing items, before any entry of the column is applied.
            if (isNewItem == false)
            {
                item.ClearPermissions();
            }

            if (string.IsNullOrWhiteSpace(record.Permissions) == false)
            {
                // Empty entries are dropped, so the trailing separator written by export does not
                // produce a bad entry.
                foreach (string interval in record.Permissions.Split(new[] { ROLE_SEPARATOR }, StringSplitOptions.RemoveEmptyEntries))
                {
                    var splitted = interval.Split(new[] { ROLE_PROPERTY_SEPARATOR }, StringSplitOptions.RemoveEmptyEntries);

                    // Each entry must give exactly two non-empty parts. "Operators:" gives one
                    // part and "a:b:c" gives three, and both throw.
                    if (splitted.Length != 2)
                    {
                        throw new ArgumentException(Properties.Resources.MonScriptManager_ImportCsv_InputStringHasSyntaxError);
                    }

                    // The role is looked up by a one-point weak path made of its text ID and the
                    // Role object type.
                    var tagRole = MonPathUtils.FindSimilarObject<MonRole>(new MonWeakPath(new List<MonWeakPathPoint>
                    {
                       new MonWeakPathPoint(new MonTextId(splitted[0]), MonObjectType.Role)
                    }), target.Context.SecurityManager);

                    if (tagRole == null)
                    {
                        throw new ArgumentException(string.Format(Resources.ImportCsv_UnableToFindRole, splitted[0]));
                    }

                    long permissions;

                    // The value is parsed as a long and cast to MonClientAccessPermissions; text
                    // such as "3x" throws the syntax error.
                    if (long.TryParse(splitted[1], out permissions) == false)
                    {
                        throw new ArgumentException(Properties.Resources.MonScriptManager_ImportCsv_InputStringHasSyntaxError);
                    }

                    // If the item has no collection, the lookup yields null and a new permission
                    // is created for the role.
                    var alreadyPresentRole = item.Collection?.GetItemById(MonStampId.CreateFrom(tagRole));

                    if (alreadyPresentRole != null)
                    {
                        MonPropertyCallerInfo.Set(alreadyPresentRole, nameof(alreadyPresentRole.Permissions), (MonClientAccessPermissions)permissions);
                    }
                    else
                    {
                        MonPropertyCallerInfo.Set(item.CreatePermission(tagRole), nameof(MonLocalClientAccessInfo.Permissions), (MonClientAccessPermissions)permissions);
                    }
                }
            }
        }

        protected override void ModifyCsvRecord(TCsvRecord record, TTarget target, TItem item)
        {
            base.ModifyCsvRecord(record, target, item);

            // Each permission adds its entry with a trailing separator; an item without local
            // permissions gives an empty string.
            record.Permissions = item.LocalPermissions.Aggregate(string.Empty, (current, permission) => current + (permission.Role.ID.Text + ROLE_PROPERTY_SEPARATOR + ((long)permission.Permissions) + ROLE_SEPARATOR));
        }

        #endregion IMonCsvAction<TTarget> Members
    }
}
