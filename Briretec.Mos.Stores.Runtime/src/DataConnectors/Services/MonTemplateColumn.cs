namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
    using System;
    using Briretec.Common.Infrastructure.Errors;
    using Briretec.Mos.Core.DataTypes;
    using Briretec.Mos.Stores.DataConnectors;

    /// <summary>
    /// Provides a column reference for a template.
    /// </summary>
    public class MonTemplateColumn : IEquatable<MonTemplateColumn>, IComparable<MonTemplateColumn>
    {
        /// <summary>
        /// Reference counts, not flags, so a column can be used as a key or value several times and
        /// only stops being one when the last use is removed.
        /// </summary>
        private int _fieldReference;
        private int _keyReference;
        private MonConnectorCapabilities _capabilities;

        /// <summary>Initializes a new instance of the <see cref="MonTemplateColumn"/> class.</summary>
        /// <param name="name">The column name.</param>
        /// <param name="dataType">The column data type.</param>
        public MonTemplateColumn(string name, MonDataType dataType)
        {
            Name = name
                ?? throw new ArgumentNullException(nameof(name));

            DataType = dataType
                ?? throw new ArgumentNullException(nameof(dataType));
        }

        /// <summary>Gets a value indicating whether this <see cref="MonTemplateColumn"/> is a key column.</summary>
        public bool IsKey => _keyReference > 0;

        /// <summary>Gets a value indicating whether this <see cref="MonTemplateColumn"/> is a field column.</summary>
        public bool IsField => _fieldReference > 0;

        /// <summary>Gets a value indicating whether this <see cref="MonTemplateColumn"/> is a timestamp column.</summary>
        public bool IsTimestamp { get; private set; }

        /// <summary>Gets a value indicating whether this <see cref="MonTemplateColumn"/> is a status column.</summary>
        public bool IsStatus { get; private set; }

        /// <summary>Gets the index of this <see cref="MonTemplateColumn"/>.</summary>
        public int Index { get; private set; }

        /// <summary>Gets the number of references this column has in terms of key references.</summary>
        public int KeyReference => _keyReference;

        /// <summary>Gets the number of references this column has in terms of field references.</summary>
        public int FieldReference => _fieldReference;

        /// <summary>Gets the name of this <see cref="MonTemplateColumn"/>.</summary>
        public string Name { get; }

        /// <summary>Gets the data type of this <see cref="MonTemplateColumn"/>.</summary>
        public MonDataType DataType { get; }

        /// <summary>
        /// Determines whether the specified <see cref="MonTemplateColumn"/> is equal to this instance.
        /// </summary>
        /// <param name="other">The <see cref="MonTemplateColumn"/> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="MonTemplateColumn"/> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public bool Equals(MonTemplateColumn other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Equality uses only the ordinal, case-sensitive name. Data type, index and reference
            // counts are ignored, so two columns with the same name are equal.
            return string.Equals(Name, other.Name, StringComparison.Ordinal);
        }

        /// <summary>Determines whether the specified <see cref="object" />, is equal to this instance.</summary>
        /// <param name="obj">The <see cref="object" /> to compare with this instance.</param>
        /// <returns><c>true</c> if the specified <see cref="object" /> is equal to this instance; otherwise, <c>false</c>.</returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // An exact type match is required, so an instance of a derived type never equals a
            // base instance.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((MonTemplateColumn)obj);
        }

        /// <summary>Returns a hash code for this instance.</summary>
        /// <returns>A hash code for this instance, suitable for use in hashing algorithms and data structures.</returns>
        public override int GetHashCode()
        {
            if (Name == null)
            {
                return 0;
            }

            // Hashes the name only, matching Equals.
            return Name.GetHashCode();
        }

        /// <summary>Implements the operator ==.</summary>
        /// <param name="left">The left side to compare.</param>
        /// <param name="right">The right side to compare.</param>
        /// <returns>The result of the operator.</returns>
        public static bool operator ==(MonTemplateColumn left, MonTemplateColumn right)
        {
            // The static object.Equals treats two nulls as equal and one null as unequal before
            // calling the overridden Equals.
            return Equals(left, right);
        }

        /// <summary>Implements the operator !=.</summary>
        /// <param name="left">The left side to compare.</param>
        /// <param name="right">The right side to compare.</param>
        /// <returns>The result of the operator.</returns>
        public static bool operator !=(MonTemplateColumn left, MonTemplateColumn right)
        {
            return !Equals(left, right);
        }

        /// <summary>Compares the current instance with another object of the same type and returns an integer that indicates whether the current instance precedes, follows, or occurs in the same position in the sort order as the other object.</summary>
        /// <param name="other">An object to compare with this instance.</param>
        public int CompareTo(MonTemplateColumn other)
        {
            if (ReferenceEquals(this, other))
            {
                return 0;
            }

            // Any column sorts after null.
            if (other == null)
            {
                return 1;
            }

            // Columns are ordered by role first and by name second. For example, a value column
            // "A" sorts after a key column "Z".
            var prioritization = Priority.CompareTo(other.Priority);

            if (prioritization != 0)
            {
                return prioritization;
            }

            return string.Compare(Name, other.Name, StringComparison.Ordinal);
        }

        private int Priority
        {
            get
            {
                // Key is checked first, so a column that is both key and value sorts with the
                // keys.
                if (IsKey)
                {
                    // 0 against 100 puts every key column before every value column; the name
                    // order only applies within each group.
                    return 0;
                }

                if (IsField)
                {
                    return 100;
                }

                // A column with neither key nor value references has no sort position, so
                // CompareTo throws for it instead of placing it anywhere.
                throw new SomethingWentWrongException("Unable to get priority");
            }
        }

        /// <summary>
        /// Changes the number of field references.
        /// </summary>
        /// <param name="count">The change in count.</param>
        /// <exception cref="ArgumentException">Thrown if the new number of references would result in a negative count.</exception>
        public void ChangeField(int count)
        {
            // The count may be negative to remove references. The change is refused before the
            // field is touched, so a rejected call leaves the count as it was. For example, 1 with
            // -2 throws.
            if (_fieldReference + count < 0)
            {
                throw new ArgumentException(nameof(count));
            }

            _fieldReference += count;
        }

        /// <summary>
        /// Changes the number of key references.
        /// </summary>
        /// <param name="count">The change in count.</param>
        /// <exception cref="ArgumentException">Thrown if the new number of references would result in a negative count.</exception>
        public void ChangeKey(int count)
        {
            // The same rule applies as for value references. Reaching 0 makes IsKey false.
            if (_keyReference + count < 0)
            {
                throw new ArgumentException(nameof(count));
            }

            _keyReference += count;
        }

        /// <summary>Sets up this instance with the provided index, timestamp, status and capabilities.</summary>
        /// <remarks>The timestamp and status column are used to validate if this column is one of those special columns.</remarks>
        /// <param name="index">The index.</param>
        /// <param name="timestampColumn">The timestamp column.</param>
        /// <param name="statusColumn">The status column.</param>
        /// <param name="capabilities">The capabilities.</param>
        /// <exception cref="ArgumentNullException">Thrown when any of the reference arguments are null.</exception>
        /// <exception cref="ArgumentOutOfRangeException">Thrown when the index is less than zero.</exception>
        public void Setup(int index, string timestampColumn, string statusColumn, MonConnectorCapabilities capabilities)
        {
            if (timestampColumn == null)
            {
                throw new ArgumentNullException(nameof(timestampColumn));
            }

            if (statusColumn == null)
            {
                throw new ArgumentNullException(nameof(statusColumn));
            }

            if (capabilities == null)
            {
                throw new ArgumentNullException(nameof(capabilities));
            }

            // Every argument is checked before any state is assigned, so a throwing call leaves
            // the earlier setup intact.
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }

            Index = index;
            // The match is ordinal and case-sensitive. A repeated Setup call overwrites both
            // flags.
            IsTimestamp = string.Equals(Name, timestampColumn, StringComparison.Ordinal);
            IsStatus = string.Equals(Name, statusColumn, StringComparison.Ordinal);
            _capabilities = capabilities;
        }
    }
}
