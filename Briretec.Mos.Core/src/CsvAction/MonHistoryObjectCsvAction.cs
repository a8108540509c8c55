/*
 * Adds history access rights to the CSV converter action chain. The interface declares an optional
 * History Access column. The abstract action copies that value onto the item on import and back
 * onto the record on export, each time after the base class has handled its own columns.
 */
using CsvHelper.Configuration.Attributes;
using CsvHelper.TypeConversion;
using Briretec.Mos.Core.Common;
using Briretec.Mos.Core.Common.History;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Security;
using System.Runtime.CompilerServices;
using Briretec.Mos.Core.Transactions;

namespace Briretec.Mos.Core.CsvAction
{
    /// <summary>
    /// CsvHelper object properties
    /// </summary>
    public interface IMonCsvHistoryObjectRecord : IMonCsvConverterRecord
    {
        [Optional]
        [Name("History Access")]
        public MonHistoryAccessRights HistoryAccessRights { get; set; }
    }

    public abstract class MonHistoryObjectCsvAction<TTarget, TItem, TArgs, TCsvRecord> : MonConverterCsvAction<TTarget, TItem, TArgs, TCsvRecord>
        where TTarget : IMonContextDependent
        where TItem : IMonHistoryObject, IMonValueConverterOwner, IMonLocalClientAccessObject, IMonTypedValueObject
        where TArgs : IMonCsvArgs
        where TCsvRecord : IMonCsvHistoryObjectRecord
    {


        protected override void ModifyItem(IMonContext target, TItem item, TArgs args, TCsvRecord record, bool isNewItem)
        {
            base.ModifyItem(target, item, args, record, isNewItem);

            // This runs on every import, so the item's rights are overwritten with whatever the
            // record holds, including the record's initial value when the column is absent.
            MonPropertyCallerInfo.Set(item, nameof(item.HistoryAccessRights), record.HistoryAccessRights);
        }

        protected override void ModifyCsvRecord(TCsvRecord record, TTarget target, TItem item)
        {
            base.ModifyCsvRecord(record, target, item);

            // Export copies the item's current rights, so a re-imported file restores the same
            // value.
            record.HistoryAccessRights = item.HistoryAccessRights;
        }
    }

}
