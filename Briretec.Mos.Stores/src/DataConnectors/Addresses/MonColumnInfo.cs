using System;
using Briretec.Mos.Core.Validation;
using Newtonsoft.Json;

namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    /// <summary>
    /// information on how to select a column (Name and value will be used in the "place holders')
    /// </summary>
    public class MonColumnInfo : IEquatable<MonColumnInfo>,
                                 IComparable<MonColumnInfo>,
                                 IComparable
    {
        /// <summary>
        /// constructor
        /// for json only
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        [JsonConstructor]
        private MonColumnInfo(string name, MonExpressionValueType valueType, object value)
        {
            // The name is stored without ThrowOrValidateName on this path, so only the public
            // constructor applies the naming rules.
            Name = name;
            ValueType = valueType;
            // Brings the deserialized value to the CLR type that valueType names. This keeps
            // Equals and CompareTo working on the same boxed types as objects built by the public
            // constructor.
            switch (valueType)
            {
                case MonExpressionValueType.Long:
                    // Newtonsoft.Json hands whole numbers back as long, so a plain cast would fail
                    // here and below.
                    Value = Convert.ToInt64(value);
                    break;
                case MonExpressionValueType.Int:
                    // A number outside the Int32 range throws OverflowException.
                    Value = Convert.ToInt32(value);
                    break;
                case MonExpressionValueType.String:
                    // A null value passes this cast and is stored as null.
                    Value = (string)value;
                    break;
                case MonExpressionValueType.Boolean:
                    // An unboxing cast: a non-bool value throws InvalidCastException, and null
                    // throws NullReferenceException.
                    Value = (bool)value;
                    break;
                default:
                    // Thrown for any ValueType member other than the four handled above.
                    throw new ArgumentOutOfRangeException();
            }
            return;
        }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <exception cref="ArgumentException"></exception>
        public MonColumnInfo(string name, object value)
        {
            // The name is checked before the value, so an invalid name is reported even when the
            // value type is also unsupported.
            ThrowOrValidateName(name);

            // Only these four runtime types are accepted, with no widening. A short, a double or a
            // null value reaches the last arm and throws ArgumentException.
            var valueType = value switch
            {
                //value types
                long _ => MonExpressionValueType.Long,
                int _ => MonExpressionValueType.Int,
                string _ => MonExpressionValueType.String,
                bool _ => MonExpressionValueType.Boolean,
                //throw Error
                _ => throw new ArgumentException("Unsupported value type")
            };


            Name = name;
            Value = value;
            ValueType = valueType;
            return;
        }

        /// <summary>
        /// the name of the column
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// value for the column
        /// </summary>
        public object Value { get; }

        /// <summary>
        /// the value type for <see cref="Value"/>
        /// </summary>
        public MonExpressionValueType ValueType { get; }

        #region Implementation of IEquatable<in MonColumnInfo>

        /// <summary>Indicates whether the current object is equal to another object of the same type.</summary>
        /// <param name="other">An object to compare with this object.</param>
        /// <returns>true if the current object is equal to the <paramref name="other">other</paramref> parameter; otherwise, false.</returns>
        public bool Equals(MonColumnInfo other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            // ValueType is not compared here because the runtime type of Value already fixes it.
            // Boxed values of different types are never equal, so ("Id", 1L) and ("Id", 1) differ.
            return string.Equals(Name, other.Name, StringComparison.Ordinal) && Equals(Value, other.Value);
        }

        #endregion

        #region Overrides of Object

        /// <summary>Determines whether the specified object is equal to the current object.</summary>
        /// <param name="obj">The object to compare with the current object.</param>
        /// <returns>true if the specified object  is equal to the current object; otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((MonColumnInfo)obj);
        }

        /// <summary>Serves as the default hash function.</summary>
        /// <returns>A hash code for the current object.</returns>
        public override int GetHashCode()
        {
            // Uses the same two fields as Equals, so equal instances hash alike. HashCode.Combine
            // is seeded per process, so these hashes must not be persisted.
            return HashCode.Combine(Name, Value);
        }

        #endregion

        public string AsText(IMonExpressionDisplayOptions options)
        {
            var valueLiteral = MonExpressionValue.ValueToLiteral(Value, options);

            // There is no spacing or escaping: quote "[" and "]" with operator "=" and name Id
            // give [Id]= followed by the literal.
            return options.StartIdentQuote + Name +
                   options.EndIdentQuote +
                   options.EqualOperator + valueLiteral;
        }

        public static bool operator ==(MonColumnInfo left, MonColumnInfo right)
        {
            // Two nulls give true and one null gives false; otherwise the overridden
            // Equals(object) is called.
            return Equals(left, right);
        }

        public static bool operator !=(MonColumnInfo left, MonColumnInfo right)
        {
            return !Equals(left, right);
        }

        /// <summary>
        /// throws an error if the name is invalid
        /// </summary>
        /// <param name="name"></param>
        /// <exception cref="ValidationException"></exception>
        public static void ThrowOrValidateName(string name)
        {
            // The order decides which error is raised first: blank, then illegal characters, then
            // the reserved "__intpar" prefix.
            MonBlankValidator.ValidateOrError(name,false,nameof(Name));
            MonIllegalCharactersValidator.ValidateOrError(name,nameof(Name));
            MonNotBeginWithValidator.ValidateOrError(name,nameof(Name),"__intpar");
        }

        #region Implementation of IComparable<in MonColumnInfo>

        /// <summary>
        ///     Compares the current instance with another object of the same type and returns an integer that indicates
        ///     whether the current instance precedes, follows, or occurs in the same position in the sort order as the other
        ///     object.
        /// </summary>
        /// <param name="other">An object to compare with this instance.</param>
        /// <returns>
        ///     A value that indicates the relative order of the objects being compared. The return value has these meanings:
        ///     Value Meaning Less than zero This instance precedes <paramref name="other" /> in the sort order.  Zero This
        ///     instance occurs in the same position in the sort order as <paramref name="other" />. Greater than zero This
        ///     instance follows <paramref name="other" /> in the sort order.
        /// </returns>
        public int CompareTo(MonColumnInfo other)
        {
            //same reference?
            if (ReferenceEquals(this, other)) return 0;

            // Null sorts before any instance.
            if (other is null) return 1;

            //check name
            var nameComp = string.Compare(Name, other.Name, StringComparison.Ordinal);
            if (nameComp != 0) return nameComp;

            //check value type
            var valueTypeComp = ValueType.CompareTo(other.ValueType);
            // Comparing ValueType first means the IComparable call below gets two values of the
            // same runtime type. Comparing a boxed long with a boxed int would throw
            // ArgumentException.
            if (valueTypeComp != 0) return valueTypeComp;

            //check values
            if (Value is IComparable valueComp)
            {
                if (other.Value is IComparable otherValueComp)
                    return valueComp.CompareTo(otherValueComp);
            }
            
            // Reached when a value is null, which the JSON constructor allows for String. Such a
            // pair then ranks as equal.
            return 0;
        }

        #endregion

        #region Implementation of IComparable

        /// <summary>
        ///     Compares the current instance with another object of the same type and returns an integer that indicates
        ///     whether the current instance precedes, follows, or occurs in the same position in the sort order as the other
        ///     object.
        /// </summary>
        /// <param name="obj">An object to compare with this instance.</param>
        /// <returns>
        ///     A value that indicates the relative order of the objects being compared. The return value has these meanings:
        ///     Value Meaning Less than zero This instance precedes <paramref name="obj" /> in the sort order.  Zero This
        ///     instance occurs in the same position in the sort order as <paramref name="obj" />. Greater than zero This
        ///     instance follows <paramref name="obj" /> in the sort order.
        /// </returns>
        /// <exception cref="ArgumentException">obj is not the same type as this instance.</exception>
        public int CompareTo(object obj)
        {
            if (obj is null) return 1;
            if (ReferenceEquals(this, obj)) return 0;
            // Any other type throws rather than getting an arbitrary position.
            if (!(obj is MonColumnInfo other))
                throw new ArgumentException($"Object must be of type {nameof(MonColumnInfo)}");

            return CompareTo(other);
        }

        #endregion
    }
}
