/*
 * Builds the fixed, sorted column list a template sees. CountColumns first merges column-set
 * definitions and address fields into a counting hash set, marking entries as it goes. The
 * constructor then sorts those entries and calls Setup on each with its position, the timestamp
 * and status column names and the connector capabilities. It also records whether any column is a
 * timestamp, status or key column, and after construction the list offers reads only.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Stores.DataConnectors;
using Briretec.Mos.Stores.DataConnectors.Addresses;
using Scriban.Runtime;

namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
    /// <summary>
    /// Represents a read-only array every column.
    /// </summary>
    public class MonTemplateColumnCollection : IReadOnlyList<MonTemplateColumn>
    {
        private readonly MonTemplateColumn[] _array;


        /// <summary>
        /// STL: Internal copmiler use only.
        /// </summary>
        public MonTemplateColumnCollection(string timestampColumn, string statusColumn,
            MonConnectorCapabilities capabilities, MonCountingHashSet<MonTemplateColumn> columns)
        {
            if (timestampColumn is null)
            {
                throw new ArgumentNullException(nameof(timestampColumn));
            }

            if (statusColumn is null)
            {
                throw new ArgumentNullException(nameof(statusColumn));
            }

            if (columns is null)
            {
                throw new ArgumentNullException(nameof(columns));
            }


            // Order comes from MonTemplateColumn's own comparison, and the i passed to Setup is
            // the position in this sorted array, so this[i] returns the column that was set up
            // with index i.
            _array = columns.Keys.OrderBy(x => x).ToArray();

            for (var i = 0; i < _array.Length; i++)
            {
                _array[i].Setup(i, timestampColumn, statusColumn, capabilities);
            }

            // These flags are read after every column has gone through Setup.
            HasTimestamp = columns.Keys.Any(x => x.IsTimestamp);
            HasStatus = columns.Keys.Any(x => x.IsStatus);
            HasKeys = columns.Keys.Any(x => x.IsKey);
        }


        /// <inheritdoc cref="IReadOnlyCollection{T}" />
        public IEnumerator<MonTemplateColumn> GetEnumerator()
        {
            // A plain array only offers the non-generic GetEnumerator, so the cast to
            // IReadOnlyList yields the typed enumerator.
            return ((IReadOnlyList<MonTemplateColumn>) _array).GetEnumerator();
        }


        /// <inheritdoc cref="IReadOnlyCollection{T}" />
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }


        /// <summary>
        /// Gets all columns information.
        /// </summary>
        [ScriptMemberIgnore]
        public static MonCountingHashSet<MonTemplateColumn> CountColumns<TAddress>(
            IEnumerable<(MonColumnSet, IEnumerable<TAddress>)> aggregated)
            where TAddress : IMonColumnarAddressPrototype
        {
            var columns = new MonCountingHashSet<MonTemplateColumn>();

            foreach (var (set, items) in aggregated)
            {
                // Casting to object compares the reference directly, bypassing any == overload; a
                // null set means only the address fields of that pair are counted.
                if ((object) set is not null)
                {
                    foreach (var colInfo in set.Columns)
                    {
                        var col = new MonTemplateColumn(colInfo.Name, colInfo.ValueType.GetDataType());
                        // ChangeKey is called on the entry AddOrIncrement hands back rather than
                        // on col, so a column equal to one already held updates the stored entry.
                        columns.AddOrIncrement(col).Item1.ChangeKey(1);
                    }
                }

                foreach (var columnInfo in items)
                {
                    var col = new MonTemplateColumn(columnInfo.FieldName, columnInfo.DataType);
                    // Address fields merge into the same set, so a column found both in a set and
                    // among the addresses gets both a ChangeKey and a ChangeField call on one
                    // entry.
                    columns.AddOrIncrement(col).Item1.ChangeField(1);
                }
            }

            return columns;
        }


        /// <inheritdoc cref="IReadOnlyCollection{T}" />
        public int Count => _array.Length;


        /// <inheritdoc cref="IReadOnlyList{Int32}" />
        public MonTemplateColumn this[int index] => _array[index];


        /// <summary>
        /// There was time stamp column in the statement.
        /// </summary>
        public bool HasTimestamp { get; }


        /// <summary>
        /// There was status column in the statement.
        /// </summary>
        public bool HasStatus { get; }


        /// <summary>
        /// There were key columns in the statement.
        /// </summary>
        public bool HasKeys { get; }
    }
}
