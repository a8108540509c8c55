/*
 * Drives CSV import and export for a target object using CsvHelper, with a comma delimiter and the
 * invariant culture. Import reads the text record by record. For each record, the derived class's
 * GetItem finds or creates the item and reports whether it is new. ModifyItem then copies the
 * record's columns onto the item, and derived classes chain it by calling the base first. Export
 * takes the records built by ExportCore and writes them with every field quoted. MonCsvActionItem
 * carries the item and its new flag between the two import steps.
 */
using Briretec.Mos.Core.ObjectModel;
using System;
using System.Globalization;
using System.IO;
using System.Text;
using CsvHelper;
using CsvHelper.Configuration;
using Briretec.Mos.Core.Properties;

namespace Briretec.Mos.Core.CsvAction
{
    public class MonCsvActionItem<TItem>
    {
        readonly Tuple<TItem, bool> _tuple;
        public MonCsvActionItem(TItem item, bool isNew)
        {
            _tuple = new Tuple<TItem, bool>(item, isNew);
        }

        public bool IsNew
        {
            get { return _tuple.Item2; }
        }

        public TItem Item
        {
            get { return _tuple.Item1; }
        }
    }

    public abstract class MonCsvAction<TTarget, TItem, TArgs, TCsvRecord>
        where TTarget : IMonContextDependent
        where TCsvRecord : IMonCsvRecord
    {
        #region IMonCsvAction<TTarget> Members

        public abstract TCsvRecord[] ExportCore(TTarget target);

        protected abstract MonCsvActionItem<TItem> GetItem(TTarget target, TArgs csvArgs, TCsvRecord record);

        protected virtual void ModifyItem(IMonContext target, TItem item, TArgs args, TCsvRecord record, bool isNewItem)
        {
        }

        protected virtual void ModifyCsvRecord(TCsvRecord record, TTarget target, TItem item)
        {
        }

        /// <summary>
        /// Passes the target's context, not the target itself, to ModifyItem.
        /// </summary>
        void ImportCore(TTarget target, TArgs csvArgs, TCsvRecord record)
        {
            MonCsvActionItem<TItem> item = GetItem(target, csvArgs, record);

            ModifyItem(target.Context, item.Item, csvArgs, record, item.IsNew);
        }

        public void Import(string text, TTarget target, TArgs csvArgs)
        {
            if (target == null)
            {
                throw new ArgumentNullException(nameof(target));
            }

            if (text == null)
            {
                throw new ArgumentNullException(nameof(text));
            }

            CsvConfiguration config = new CsvConfiguration(CultureInfo.InvariantCulture) { Delimiter = "," };

            using (StringReader sr = new StringReader(text))
            using (CsvReader csv = new CsvReader(sr, config))
            {
                int counter = 0;

                // Records are read lazily, so a failure stops the import with the earlier records
                // already applied to the target.
                foreach (TCsvRecord record in csv.GetRecords<TCsvRecord>())
                {
                    try
                    {

                        ImportCore(target, csvArgs, record);

                    }
                    catch (Exception ex)
                    {
                        // A failure while applying a record is rethrown as an ArgumentException
                        // with the inner message and the record counter, which is 0 for the first
                        // record.
                        throw new ArgumentException(string.Format(Properties.Resources.Error_MonTagManager_ImportCsv_Failed_to_parse_data__error_at_line, counter, ex.Message));
                    }
                    finally
                    {
                        counter++;
                    }
                }
            }
        }

        public string ExportCsv(TTarget target)
        {
            TCsvRecord[] tags = ExportCore(target);

            StringBuilder sb = new StringBuilder();

            CsvConfiguration config = new CsvConfiguration(CultureInfo.InvariantCulture)
            {
                Delimiter = ",",
                ShouldQuote = new ShouldQuote(a => true)
            };

            using (StringWriter writer = new StringWriter(sb))
            using (CsvWriter csv = new CsvWriter(writer, config))
            {
                csv.WriteRecords(tags);
            }

            return sb.ToString();
        }

        #endregion IMonCsvAction<TTarget> Members
    }
}
