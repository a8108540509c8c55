/*
 * Extends the local-client-access CSV import and export with a value converter column, on top of
 * the data type and permission handling of the base classes. On import the converter text is
 * parsed into a prototype and applied to the item. On export the item's converter is written as
 * its display text, so a written record can be read in again.
 */
using Briretec.Mos.Core.Common;
using Briretec.Mos.Core.Converters;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Security;

namespace Briretec.Mos.Core.CsvAction
{
    public abstract class MonConverterCsvAction<TTarget, TItem, TArgs, TCsvRecord>
        : MonLocalClientAccessCsvAction<TTarget, TItem, TArgs, TCsvRecord>
        where TTarget : IMonContextDependent
        where TItem : IMonValueConverterOwner, IMonLocalClientAccessObject, IMonTypedValueObject
        where TArgs : IMonCsvArgs
        where TCsvRecord : IMonCsvConverterRecord, IMonCsvPermissionRecord, IMonCsvRecord, IMonCsvTypedValueObjectRecord
    {
        #region IMonCsvAction<TTarget> Members

        protected override void ModifyItem(IMonContext target, TItem item, TArgs args, TCsvRecord record, bool isNewItem)
        {
            // Base runs first, so data type, strictness and permissions are applied before the
            // converter.
            base.ModifyItem(target, item, args, record, isNewItem);

            if (isNewItem == false)
            {
                item.ResetValueConverter();
            }

            if (string.IsNullOrWhiteSpace(record.Converter) == false)
            {
                IMonValueConverterPrototype prototype = MonValueConverterParser.Parse(record.Converter, MonPrototypeSettings.Deep);

                item.SetValueConverter(prototype);
            }
        }

        protected override void ModifyCsvRecord(TCsvRecord record, TTarget target, TItem item)
        {
            base.ModifyCsvRecord(record, target, item);

            record.Converter = item.ValueConverter == null ? string.Empty : item.ValueConverter.DisplayText;
        }

        #endregion IMonCsvAction<TTarget> Members
    }
}
