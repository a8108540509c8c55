/*
 * Maps the DataType and IsStrict columns of a CSV record to and from an item with a typed value.
 * Import looks the data type up by name in MonDataType.DataTypes, clears it when the column is
 * blank and always copies IsStrict. Export writes the type's Name, or an empty string when there
 * is none, which import reads back as no data type.
 */
using Briretec.Mos.Core.Common;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
using System;
using Briretec.Mos.Core.Transactions;

namespace Briretec.Mos.Core.CsvAction
{
    public abstract class MonTypedValueObjectCsvAction<TTarget, TItem, TArgs, TCsvRecord>
        : MonCsvAction<TTarget, TItem, TArgs, TCsvRecord>
        where TTarget : IMonContextDependent
        where TItem : IMonTypedValueObject
        where TCsvRecord : IMonCsvRecord, IMonCsvTypedValueObjectRecord
    {
        #region IMonCsvAction<TTarget> Members

        protected override void ModifyItem(IMonContext target, TItem item, TArgs args, TCsvRecord record, bool isNewItem)
        {
            base.ModifyItem(target, item, args, record, isNewItem);

            if (string.IsNullOrWhiteSpace(record.DataType) == false)
            {
                if (MonDataType.DataTypes.TryGetValue(record.DataType, out MonDataType dataType))
                {
                    MonPropertyCallerInfo.Set(item, nameof(item.DataType), dataType);
                }
                else
                {
                    // An unknown name stops the record, and Import rethrows the error with the
                    // record counter.
                    throw new InvalidOperationException(string.Format("Data type '{0} not found", record.DataType));
                }
            }
            else
            {
                MonPropertyCallerInfo.Set(item, nameof(item.DataType), null);
            }
            MonPropertyCallerInfo.Set(item, nameof(item.IsStrict), record.IsStrict);
        }

        protected override void ModifyCsvRecord(TCsvRecord record, TTarget target, TItem item)
        {
            base.ModifyCsvRecord(record, target, item);

            record.DataType = item.DataType?.Name ?? string.Empty;
            record.IsStrict = item.IsStrict;
        }

        #endregion IMonCsvAction<TTarget> Members
    }
}
