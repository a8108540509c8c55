/*
 * An editable model of a columnar connector address, with change notifications, that is built from
 * a prototype and can be turned back into one. The constructor copies the field name, cursor mode,
 * row index and column set from the source. The column set is kept as a list of per-column models:
 * AddKey and the remove methods edit that list, and the ColumnSet property converts it to and from
 * a MonColumnSet. GetAddress gets a prototype for the connector type from TakeTypedDefaults and
 * overwrites its fields with the model's current values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ReactiveUI;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Exceptions;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Stores.DataConnectors;
using Briretec.Mos.Stores.DataConnectors.Addresses;
using Briretec.Mos.Stores.Metadata;

namespace Briretec.Mos.Administrator.Mvvm.Tags.Addresses.Model
{
    /// <summary>
    ///     Base Address Model for Connectors that provide a DataAddress
    /// </summary>
    [MonObjectMetadata(
        typeof(MonColumnarAddressModel),
        nameof(DataSetAddressProperties),
        nameof(DataSetAddressPropertiesOrder)
    )]
    public class MonColumnarAddressModel
        : MonSpecificConnectorAddressModel, IMonCommonColumnarAddress
    {
        /// <summary>
        /// Per-property metadata that the class attribute refers to by name. ColumnSet is the only
        /// entry built with false and the rest use true, and Qualifier is the only one marked
        /// Advanced.
        /// </summary>
        public static readonly Dictionary<string, MonObjectPropertyMetadata>
            DataSetAddressProperties =
                new Dictionary<string, MonObjectPropertyMetadata>
                {
                    {
                        nameof(FieldName),
                        new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None)
                    },
                    {
                        nameof(DataType),
                        new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None)
                    },
                    {
                        nameof(RowIndex),
                        new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None)
                    },
                    {
                        nameof(CursorMode),
                        new MonObjectPropertyMetadata(
                            true,
                            MonGuiEditorOptions.None
                        )
                    },
                    {
                        nameof(Qualifier),
                        new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Advanced)
                    },
                    {
                        nameof(ColumnSetCollection),
                        new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None)
                    },
                    {nameof(ColumnSet), new MonObjectPropertyMetadata(false, MonGuiEditorOptions.None)}
                };

        /// <summary>
        /// Holds the same seven keys as the dictionary above, but here CursorMode comes before
        /// RowIndex.
        /// </summary>
        public static readonly List<string> DataSetAddressPropertiesOrder =
            new List<string>
            {
                nameof(FieldName),
                nameof(DataType),
                nameof(CursorMode),
                nameof(RowIndex),
                nameof(Qualifier),
                nameof(ColumnSetCollection),
                nameof(ColumnSet)
            };

        private int _rowIndex;

        private string _fieldName;

        private MonDataSetAddressCursorMode _cursorMode;

        /// <summary>
        /// The editable column list behind ColumnSet. It is a plain List, so adding or removing
        /// items in place raises no property change; only replacing the whole list does.
        /// </summary>
        private List<MonColumnarAddressColumnModelBase> _columnSetCollection;
        public MonColumnarAddressModel(IMonColumnarAddressPrototype source)
            : base(source)
        {
            {
                // Rejects a null prototype before any of its fields are read.
                if (source == null)
                {
                    throw new ArgumentNullException(nameof(source));
                }
            }

            this.FieldName = source.FieldName;
            this.CursorMode = source.CursorMode;
            this.RowIndex = source.RowIndex;
            // Assigning ColumnSet runs its setter, which builds the column list. This leaves
            // _columnSetCollection non-null, and empty when the source has no column set, which
            // AddKey relies on.
            this.ColumnSet = source.ColumnSet;
        }
        public MonColumnarAddressColumnModelBase AddKey(
            MonExpressionValueType valueType
        )
        {
            // The suffix comes from the helper, given the "key" prefix and the names already in
            // the list. The Select would throw on a null list, which the constructor rules out.
            var nextIndex = MonMosUtils.GetNextTextIdIndex("key",
                this._columnSetCollection.Select(x => x.Name));

            // The new column is created against this model and starts with the default value of
            // the requested value type.
            var tag =
                MonColumnarAddressColumnModelBase.Create(
                    this,
                    "key" + nextIndex,
                    valueType.GetDefaultValue()
                );
            this.ColumnSetCollection.Add(tag);
            return tag;
        }
        public void RemoveTag(MonColumnarAddressColumnModelBase tag)
        {
            // List.Remove drops only the first matching entry and does nothing if the tag is not
            // in the list.
            this.ColumnSetCollection.Remove(tag);
        }

        public void RemoveTags(
            IEnumerable<MonColumnarAddressColumnModelBase> tags
        )
        {
            MonCollectionUtils.RemoveRange(this.ColumnSetCollection,
                tags);
        }

        /// <summary>
        /// Builds default prototypes for a connector type: a columnar one with FieldName "value"
        /// and type Double, and a variable one with Ident "variable". Only Rest also yields
        /// JSON-path and XML-path defaults, while the other three cases set those to null. Any
        /// other connector type throws, so callers must pass one of the four handled types.
        /// </summary>
        public static void TakeTypedDefaults(MonConnectorType connectorType,
            MonPrototypeSettings settings, out IMonColumnarAddressPrototype defaultColumnar,
            out IMonVariableAddressPrototype defaultVariable, out MonJsonPathDataAddressPrototype defaultJson,
            out MonXmlPathDataAddressPrototype defaultXml)
        {
            switch (connectorType)
            {
                case MonConnectorType.Postgres:
                    var postgresDefault = new MonPostgresColumnarAddressPrototype(null ,settings, MonDataType.Double)
                    {
                        FieldName = "value"
                    };

                    defaultColumnar = postgresDefault;

                    var postgresDefaultVariable =
                        new MonPostgresVariablePrototype(
                            null,
                            settings, MonVariableAddress<IMonVariableAddressPrototype>.DefaultDataType)
                        {
                            Ident = "variable"
                        };
                    defaultVariable = postgresDefaultVariable;

                    defaultJson = null;
                    defaultXml = null;
                    break;
                case MonConnectorType.Influx2X:
                    var influxDefault =
                        new MonInflux2XColumnarAddressPrototype(null, settings, MonDataType.Double)
                        {
                            FieldName = "value"
                        };

                    defaultColumnar = influxDefault;

                    var influxDefaultVariable =
                        new MonInflux2XVariablePrototype(
                            null,
                            settings,
                            MonVariableAddress<IMonVariableAddressPrototype>.DefaultDataType)
                        {
                            Ident = "variable"
                        };
                    defaultVariable = influxDefaultVariable;

                    defaultJson = null;
                    defaultXml = null;
                    break;
                case MonConnectorType.Odbc:
                    var odbcDefault = new MonOdbcColumnarAddressPrototype(null, settings, MonDataType.Double)
                    {
                        FieldName = "value"
                    };

                    defaultColumnar = odbcDefault;

                    var odbcDefaultVariable =
                        new MonOdbcVariablePrototype(null, settings,
                            MonVariableAddress<IMonVariableAddressPrototype>.DefaultDataType)
                        {
                            Ident = "variable"
                        };
                    defaultVariable = odbcDefaultVariable;

                    defaultJson = null;
                    defaultXml = null;
                    break;
                case MonConnectorType.Rest:
                    var restDefault = new MonRestColumnarAddressPrototype(null ,settings, MonDataType.Double)
                    {
                        FieldName = "value"
                    };

                    defaultColumnar = restDefault;

                    var restDefaultVariable = new MonRestVariablePrototype(null ,settings, MonVariableAddress<IMonVariableAddressPrototype>.DefaultDataType)
                    {
                        Ident = "variable"
                    };
                    defaultVariable = restDefaultVariable;

                    // The JSON default starts at the root path "$" and reads the "value" member.
                    var jsonPathDefault = new MonJsonPathDataAddressPrototype(null ,settings, MonDataType.Double)
                    {
                        Path = "$",
                        ValuePath = "value"
                    };

                    defaultJson = jsonPathDefault;

                    // The XML default points at /value and reads that node itself through ".".
                    var xmlPathDefault = new MonXmlPathDataAddressPrototype(null ,settings, MonDataType.Double)
                    {
                        Path = "/value",
                        ValuePath = "."
                    };

                    defaultXml = xmlPathDefault;


                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public override IMonConnectorAddressPrototype GetAddress()
        {
            // Deep settings and the connector type choose the concrete prototype class. The
            // variable, JSON and XML outputs are not used here, and an unhandled ConnectorType
            // throws from inside TakeTypedDefaults.
            MonColumnarAddressModel.TakeTypedDefaults(this.ConnectorType, MonPrototypeSettings.Deep,
                out var defaultColumnar, out var variablePrototype, out var jsonPathDataAddressPrototype, out var xmlPathDataAddressPrototype);

            // Every field of the default is overwritten with the model's values, including
            // DataType, which replaces the Double default. Only the concrete class and its
            // settings come from the default.
            defaultColumnar.FieldName = this.FieldName;
            defaultColumnar.DataType = this.DataType;
            defaultColumnar.ColumnSet = this.ColumnSet;
            defaultColumnar.RowIndex = this.RowIndex;
            defaultColumnar.Qualifier = this.Qualifier;
            defaultColumnar.CursorMode = this.CursorMode;

            return defaultColumnar;
        }

        public string FieldName
        {
            get => this._fieldName;
            // RaiseAndSetIfChanged stores the value and raises a property change only when the new
            // value differs from the current one. The other properties work the same way.
            set => this.RaiseAndSetIfChanged(ref this._fieldName, value);
        }

        public int RowIndex
        {
            get => this._rowIndex;
            set => this.RaiseAndSetIfChanged(ref this._rowIndex, value);
        }

        public MonDataSetAddressCursorMode CursorMode
        {
            get => this._cursorMode;
            set => this.RaiseAndSetIfChanged(ref this._cursorMode, value);
        }

        public MonColumnSet ColumnSet
        {
            // Each read builds a new MonColumnSet from each column's name and current value,
            // dropping duplicates by MonColumnInfo equality. A null or empty list gives null: for
            // example, after setting null, reading returns null, while two columns key1 and key2
            // give a set of two entries.
            get =>
                ColumnSetCollection?.Count > 0
                    ? new MonColumnSet(
                        ColumnSetCollection
                            .Select(
                                x => new MonColumnInfo(x.Name, x.GetValue())
                            )
                            .Distinct()
                            .ToArray()
                    )
                    : null;
            set
            {
                var defaultList = value?.Columns
                    .Select(
                        x => MonColumnarAddressColumnModelBase.Create(
                            this,
                            x.Name,
                            x.Value
                        )
                    );

                // A null value becomes an empty list rather than a null one, so AddKey and the
                // remove methods keep working after the set is cleared.
                if (defaultList == null)
                {
                    defaultList = Array.Empty<MonColumnarAddressColumnModelBase>();
                }

                // Replaces the whole list and runs the lazy Select once to fill it. The previous
                // column models are dropped, and because the new list is always a different
                // reference, one change notification fires.
                this.ColumnSetCollection = new List<MonColumnarAddressColumnModelBase>(defaultList);
            }
        }

        public List<MonColumnarAddressColumnModelBase> ColumnSetCollection
        {
            get => this._columnSetCollection;
            // The setter is private, so only code in this class replaces the list; other code can
            // change only its contents.
            private set => this.RaiseAndSetIfChanged(ref this._columnSetCollection, value);
        }
    }
}
