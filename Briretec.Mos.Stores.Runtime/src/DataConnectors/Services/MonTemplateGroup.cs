/*
 * Builds groups of template columns for records, one group per record, and a read-only list of
 * those groups. A group joins the key columns of a column set with the values of address/value
 * pairs, and it matches each one against a shared counting set of known columns. Its item arrays,
 * status, timestamp and name lookup are computed on first read and then cached. The collection
 * factory sorts the records by key set, numbers them, makes one group per record, and works out
 * whether the column reference counts line up with the group count.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Briretec.Common.Infrastructure.Errors;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Stores.DataConnectors;
using Briretec.Mos.Stores.DataConnectors.Addresses;
using Scriban.Runtime;

namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services {
    public class MonTemplateGroup {
        /// <summary>
        /// Lazy caches, where null means not yet computed; they are filled by the properties below.
        /// </summary>
        private bool? _hasTimestamp;
        private bool? _hasStatus;
        private int? _status;
        private DateTime? _timestamp;
        private MonTemplateGroupItem[] _items;
        private MonTemplateGroupItem[] _keys;
        private MonTemplateGroupItem[] _fields;
        private IReadOnlyDictionary<string, MonTemplateGroupItem> _fastItems;
        
        private readonly MonCountingHashSet<MonTemplateColumn> _columns;
        private readonly MonConnectorCapabilities _capabilities;
        private readonly MonColumnSet _keySet;
        /// <summary>
        /// Kept as a sequence and enumerated again by Items and Fields, each time one of those
        /// arrays is built.
        /// </summary>
        private readonly IEnumerable<(IMonColumnarAddressPrototype address, object value)> _addressValues;

        public MonTemplateGroup(
            MonColumnSet keySet,
            int index,
            IEnumerable<(IMonColumnarAddressPrototype address, object value)> addressValues,
            MonCountingHashSet<MonTemplateColumn> columns,
            MonConnectorCapabilities capabilities   
        ) {
            // keySet and addressValues may be null; the missing side then adds no items.
            if (index < 0)
                throw new ArgumentOutOfRangeException(nameof(index));

            _keySet = keySet;
            _addressValues = addressValues;
            _columns = columns ?? throw new ArgumentNullException(nameof(columns));
            _capabilities = capabilities ?? throw new ArgumentNullException(nameof(capabilities));
            
            Index = index;
        }
        
        public bool HasTimestamp => _hasTimestamp ??= Items.Any(x => x.Column.IsTimestamp);
        public bool HasStatus => _hasStatus ??= Items.Any(x => x.Column.IsStatus);        
        public int Index { get; }
        public int? Status {
            get {
                // Takes the first status item in sorted item order; with no status column this
                // stays null.
                if (HasStatus && _status == null) {
                    foreach (var item in Items) {
                        if (item.Column.IsStatus) {
                            _status = Convert.ToInt32(item.Value);
                            break;
                        }
                    }
                }

                return _status;
            }
        }

        public DateTime? Timestamp {
            get {
                // As with Status, only the first timestamp item in sorted order is converted.
                if (HasTimestamp && _timestamp == null) {
                    foreach (var item in Items) {
                        if (item.Column.IsTimestamp) {
                            _timestamp = Convert.ToDateTime(item.Value);
                            break;
                        }
                    }
                }

                return _timestamp;
            }
        }

        /// <summary>
        /// Turns keys and fields into tuples flagged isKey or isField, matches each tuple to a
        /// known column by name and data type, sorts them by column and numbers them. The number is
        /// the position within this array only. With keys A and B and field C, Items numbers all
        /// three in sorted order, but Fields gives C the number 0.
        /// </summary>
        private static MonTemplateGroupItem[] GenerateItems(
            MonTemplateGroup owner,
            MonColumnSet keySet,
            IEnumerable<(IMonColumnarAddressPrototype address, object value)> addressValues,
            MonCountingHashSet<MonTemplateColumn> columns
        ) {
            
            if (owner == null)
                throw new ArgumentNullException(nameof(owner));
            
            if (columns == null)
                throw new ArgumentNullException(nameof(columns));
            
            // When only one source is null, that side stays the empty sequence set up below.
            if (keySet == null && addressValues == null)
                return Array.Empty<MonTemplateGroupItem>();

            IEnumerable<(object value, MonConnectorAddressQualifier? qualifier, string name, MonDataType dataType, bool isKey, bool isField)> keys = Array.Empty<(object value, MonConnectorAddressQualifier? qualifier, string name, MonDataType dataType, bool isKey, bool isField)>();
            IEnumerable<(object value, MonConnectorAddressQualifier? qualifier, string name, MonDataType dataType, bool isKey, bool isField)> fields = Array.Empty<(object value, MonConnectorAddressQualifier? qualifier, string name, MonDataType dataType, bool isKey, bool isField)>();

            if (keySet != null) {
                // Key values carry no qualifier, and their data type comes from the value's type.
                keys = keySet.Columns.Select(x => ((object) x.Value, (MonConnectorAddressQualifier?) null, x.Name, x.ValueType.GetDataType(), true, false));                    
            }
            
            if (addressValues != null) {
                fields = addressValues.Select(
                    x => (
                        x.value, 
                        (MonConnectorAddressQualifier?)x.address.Qualifier, 
                        x.address.FieldName, 
                        x.address.DataType, 
                        false, 
                        true
                    )
                );
            }
            
            return keys.Concat(fields)
                .Select(
                    x => {
                        var c = new MonTemplateColumn(x.name, x.dataType);

                        // TryGetValue yields the stored column instance, so items share the set's
                        // column object rather than the probe c.
                        if (columns.TryGetValue(c, out var cc))
                            return (column: cc, value: x);
                        
                        // The query is deferred, so this throws at ToArray, when Items, Keys or
                        // Fields is first read.
                        throw new SomethingWentWrongException($"Column '{x.name}' not found");
                    }
                )
                .OrderBy(x => x.column)
                .Index()
                .Select(
                    x => {
                        var (index, (column, (value, qualifier, _, dataType, isKey, isField))) = x;
                            return new MonTemplateGroupItem(
                                owner,
                                value,
                                qualifier,
                                column,
                                index,
                                isKey,
                                isField,
                                dataType
                            );
                        
                    }
                ).ToArray();
        }

        /// <summary>
        /// Each array is built on its own, so a key item in Keys is a different object from the
        /// matching item in Items.
        /// </summary>
        public MonTemplateGroupItem[] Items => _items ??= GenerateItems(this, _keySet, _addressValues, _columns);
        public MonTemplateGroupItem[] Keys => _keys ??= GenerateItems(this, _keySet, null, _columns);
        public MonTemplateGroupItem[] Fields => _fields ??= GenerateItems(this, null, _addressValues, _columns);      

        public MonTemplateGroupItem this[string columnName] {
            get {
                // Built from Items on the first lookup and then reused.
                if (_fastItems == null) {
                    // If two items share a column name, for example a key and a field with the
                    // same name, the first one in item order is kept.
                    _fastItems = Items
                        .GroupBy(x => x.Column.Name)
                        .ToImmutableDictionary(g => g.Key, g => g.First());
                }

                // Returns null when no item has that column name.
                _fastItems.TryGetValue(columnName, out var value);
                return value;
            }
        }
    }
    
    
    public class MonTemplateGroupCollection : IReadOnlyList<MonTemplateGroup> {
        private readonly MonTemplateGroup[] _array;

        private MonTemplateGroupCollection(MonTemplateGroup[] array, bool isAligned) {
            _array = array ?? throw new ArgumentNullException(nameof(array));
            IsAligned = isAligned;
            
        }

        public int Count => _array.Length;
        /// <summary>
        /// The array is cast to the generic interface to get a typed enumerator.
        /// </summary>
        public IEnumerator<MonTemplateGroup> GetEnumerator() => ((IEnumerable<MonTemplateGroup>) _array).GetEnumerator();        
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
        public MonTemplateGroup this[int index] => _array[index];
        
        /// <summary>
        /// Hidden from Scriban scripts, so templates see only the list members and IsAligned.
        /// </summary>
        [ScriptMemberIgnore]
        public static MonTemplateGroupCollection Create<T>(IEnumerable<T> items, MonCountingHashSet<MonTemplateColumn> columns, MonConnectorCapabilities capabilities, Func<T, MonColumnSet> keySelector, Func<T, IEnumerable<(IMonColumnarAddressPrototype address, object value)>> addressSelector) {
            // Records are sorted by their key set, and keySelector runs again below to build each
            // group. A group's Index is its position after sorting.
            MonTemplateGroup[] array = items
                .OrderBy(x => keySelector(x))
                .Index()
                .Select(pair =>{
                    var (key, value) = pair;
                    return new MonTemplateGroup(keySelector(value), key, addressSelector(value), columns, capabilities);
                })
                .ToArray();

            // True when, for every key or field column, its key and field reference counts add up
            // to the number of groups. With 3 groups, a column used as a key in 2 groups and as a
            // field in 1 passes, while one used in only 2 groups makes this false. It is also true
            // when no column is a key or field.
            var isAligned = columns
                .Where(x => x.Key.IsKey || x.Key.IsField)
                .All(pair => pair.Key.KeyReference + pair.Key.FieldReference == array.Length);
            
            return new MonTemplateGroupCollection(array, isAligned);
        }

        public bool IsAligned { get; }
    }    
}
