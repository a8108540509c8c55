/*
 * An immutable set of named column values, built from delimited key-value text, from an NCalc tree
 * of equality tests joined by And, or through the JSON constructor. The public constructor rejects
 * duplicate names. The private constructor skips that check and is reached only by JSON
 * deserialization and Resort. Equality, hashing and ordering all defer to the wrapped
 * MonValueCollection, and AsText joins the columns with the display options' And operator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Briretec.Common.Utils;
using Briretec.Mos.Core.Utils;
using MoreLinq;
using Newtonsoft.Json;
using NCalc;

namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    public class MonColumnSet : IEquatable<MonColumnSet>, IComparable<MonColumnSet>, IComparable
    {
        /// <summary>
        /// Represents an empty column set
        /// </summary>
        public static readonly MonColumnSet Empty = new MonColumnSet(Array.Empty<MonColumnInfo>());

        #region Private fields

        /// <summary>
        /// Assigned once in a constructor and never replaced, so a set cannot change after
        /// construction.
        /// </summary>
        private readonly Core.Utils.MonValueCollection<MonColumnInfo> _columns;

        #endregion

        #region Private constructors
        /// <summary>
        /// Skips the duplicate check, so its input must already have unique names. Resort meets
        /// this because it reorders a set that was already checked.
        /// </summary>
        [JsonConstructor]
        private MonColumnSet(IEnumerable<MonColumnInfo> columns)
        {
            if (columns == null)
            {
                throw new ArgumentNullException(nameof(columns));
            }

            _columns = new Core.Utils.MonValueCollection<MonColumnInfo>(columns);
        }

        #endregion

        #region Public constructors

        public MonColumnSet(ICollection<MonColumnInfo> columns)
        {
            if (columns == null)
            {
                throw new ArgumentNullException(nameof(columns));
            }

            // Check for duplicates
            try
            {
                // The dictionary is thrown away. ToDictionary is used only because it raises
                // ArgumentException on a repeated key, so columns a=1 and a=2 are rejected here.
                columns.ToDictionary(x => x.Name, x => x.Value);
            }
            catch (ArgumentException)
            {
                throw new ArgumentException(
                    "A duplicate column name has been detected, the column set can't be ambiguous");
            }

            _columns = new Core.Utils.MonValueCollection<MonColumnInfo>(columns);
        }

        #endregion


        #region Equality

        public bool Equals(MonColumnSet? other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // The static object.Equals handles nulls and then relies on MonValueCollection's own
            // equality for the result.
            return Equals(_columns, other._columns);
        }

        public override bool Equals(object? obj)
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

            return Equals((MonColumnSet) obj);
        }

        public override int GetHashCode()
        {
            return _columns != null ? _columns.GetHashCode() : 0;
        }

        public static bool operator ==(MonColumnSet left, MonColumnSet right)
        {
            // The static Equals returns true for two nulls and false for one null, then calls the
            // virtual Equals(object).
            return Equals(left, right);
        }

        public static bool operator !=(MonColumnSet left, MonColumnSet right)
        {
            return !Equals(left, right);
        }

        #endregion

        #region Comparison

        public int CompareTo(MonColumnSet? other)
        {
            return _columns.SequenceCompare(other!._columns);
        }

        public int CompareTo(object? obj)
        {
            if (obj == null)
            {
                // Following the IComparable convention, any set sorts after null.
                return 1;
            }

            if (ReferenceEquals(this, obj))
            {
                return 0;
            }

            var t = obj as MonColumnSet;
            if (t == null)
            {
                throw new ArgumentException("Object must be of type MonColumnSet");
            }

            return CompareTo(t);
        }

        #endregion

        #region Filter

        public IEnumerable<MonColumnInfo> Columns => _columns;

        public string AsText(IMonExpressionDisplayOptions options)
        {
            var sb = new StringBuilder();

            // MoreLinq's TagFirstLast marks the final element. This puts the separator between
            // columns but not after the last one, so with columns a and b the output is a's text,
            // the And operator, then b's text.
            foreach (var (columnInfo, _,isLast) in _columns.TagFirstLast((columnInfo, isFirst, isLast) => (columnInfo, isFirst, isLast)))
            {
                sb.Append(columnInfo.AsText(options));
                if (!isLast)
                {
                    sb.Append(options.AndOperator);
                }
            }

            // An empty set yields an empty string.
            return sb.ToString();
        }

        /// <summary>
        /// Walks the tree recursively and accepts only Equal and And nodes. And visits its left
        /// side before its right, so "a = 1 and b = 2" fills the list as [a=1, b=2].
        /// </summary>
        private static void FromNCalcCore(List<MonColumnInfo> list, LogicalExpression node)
        {
            if (node is BinaryExpression expression)
            {
                // A binary expression that should contains an identifier and a literal
                if (expression.Type == BinaryExpressionType.Equal)
                {
                    Identifier? identifier = null;
                    ValueExpression? valueExpression = null;

                    // The identifier may sit on either side, so "1 = a" is accepted as well as "a
                    // = 1".
                    if (expression.LeftExpression is Identifier leftIdentifier)
                    {
                        identifier = leftIdentifier;
                        valueExpression = expression.RightExpression as ValueExpression;
                    }
                    else if (expression.RightExpression is Identifier rightIdentifier)
                    {
                        identifier = rightIdentifier;
                        valueExpression = expression.LeftExpression as ValueExpression;
                    }

                    // Rejects comparisons between two identifiers and operands that are not plain
                    // values, such as nested expressions.
                    if (identifier == null || valueExpression == null)
                    {
                        throw new InvalidOperationException(
                            $"The operand of operation ({expression.Type}) must be an identifier or a value");
                    }

                    var valueInfo = new MonColumnInfo(identifier.Name, valueExpression.Value);
                    list.Add(valueInfo);
                }
                else if (expression.Type == BinaryExpressionType.And)
                {
                    FromNCalcCore(list, expression.LeftExpression);
                    FromNCalcCore(list, expression.RightExpression);
                }
                else
                {
                    throw new ArgumentException($"Unsupported type of the binary expression ({expression.Type})");
                }
            }
            else
            {
                // A node that is not binary at all, such as a bare identifier, is rejected.
                throw new ArgumentOutOfRangeException(nameof(node));
            }
        }

        public static MonColumnSet FromNCalc(LogicalExpression root)
        {
            var list = new List<MonColumnInfo>();
            FromNCalcCore(list, root);
            // This goes through the public constructor, so "a = 1 and a = 2" fails the duplicate
            // check.
            return new MonColumnSet(list);
        }

        public static MonColumnSet? Create(string? input)
        {
            // Blank or null input yields null rather than Empty, so callers must handle a null
            // result.
            if (string.IsNullOrWhiteSpace(input))
            {
                return null;
            }

            // Passes a single quote, '=' and ',' as the parser's delimiter characters.
            var p = MonKeyValueParser.Parse(input!, '\'', '=', ',');

            var columns = p
                .Select(x => new MonColumnInfo(x.Key, x.Value))
                .ToArray();

            return new MonColumnSet(columns);
        }

        public MonColumnSet Resort()
        {
            // Ordinal comparison makes the order independent of culture, so equal sets sort the
            // same way on any machine.
            var columns = _columns
                .OrderBy(x=>x.Name, StringComparer.Ordinal)
                .ToArray();
            
            // The cast to IEnumerable selects the private constructor. Without it, the array would
            // bind to the more specific ICollection overload and repeat the duplicate check
            // needlessly.
            return new MonColumnSet((IEnumerable<MonColumnInfo>) columns);
        }

        #endregion

    }
}
