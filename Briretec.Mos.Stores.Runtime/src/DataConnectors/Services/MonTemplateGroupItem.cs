using System;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Stores.DataConnectors.Addresses;

namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
    /// <summary>
    /// The class represents grouped item in the ScriptArray.
    /// </summary>
    /// <remarks>This class is immutable.</remarks>
    public class MonTemplateGroupItem
    {
        private readonly MonTemplateGroup _owner;


        /// <summary>
        /// STL: Compiler use only.
        /// </summary>
        public MonTemplateGroupItem(MonTemplateGroup owner, object value, MonConnectorAddressQualifier? qualifier,
            MonTemplateColumn column, int index, bool isKey, bool isField, MonDataType dataType)
        {
            // Negative indexes are rejected; the upper bound is not checked here.
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }

            // Owner, column and data type are required, while value and qualifier may be null.
            _owner = owner ?? throw new ArgumentNullException(nameof(owner));
            Value = value;
            Qualifier = qualifier;
            Column = column ?? throw new ArgumentNullException(nameof(column));
            Index = index;
            IsKey = isKey;
            IsField = isField;
            DataType = dataType ?? throw new ArgumentNullException(nameof(dataType));
        }


        /// <summary>
        /// Gets the owner collection.
        /// </summary>
        public MonTemplateGroup GetOwner()
        {
            return _owner;
        }


        /// <summary>
        /// Index of the item in the collection.
        /// </summary>
        public int Index { get; }


        /// <summary>
        /// Flag that the item is a key column.
        /// </summary>
        public bool IsKey { get; }


        /// <summary>
        /// Is the item a value column.
        /// </summary>
        public bool IsField { get; }


        /// <summary>
        /// Value of the item.
        /// </summary>
        public object Value { get; }


        /// <summary>
        /// Qualifier, if the item is a key column.
        /// </summary>
        public MonConnectorAddressQualifier? Qualifier { get; }


        /// <summary>
        /// Definition of the column.
        /// </summary>
        public MonTemplateColumn Column { get; }


        /// <summary>
        /// Native data type of the item.
        /// </summary>
        public MonDataType DataType { get; }
    }
}
