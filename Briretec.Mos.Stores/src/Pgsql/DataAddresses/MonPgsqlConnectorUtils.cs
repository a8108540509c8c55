using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Stores.Connectors;

namespace Briretec.Mos.Stores.Pgsql.DataAddresses
{
    /// <summary>
    /// Contains utility methods for extracting data from provided data addresses.
    /// </summary>
    public class MonPgsqlConnectorUtils
    {
        #region Constants
        public const string SEQUENCE_SEPARATOR = ",";
        public const string ANY_WHERE = "(1=1)";
        public const string WHERE_OR = " OR ";
        public const string WHERE_AND = " AND ";
        public const string KEY_WHERE_FORMAT = "({0})";
        public const string WHERE_FORMAT = " {0} ";
        #endregion

        #region Comparers
        public class MonPgsqlTagAddressComparer : IComparer<MonPgsqlConnectorTagAddressKey>
        {
            public int Compare(MonPgsqlConnectorTagAddressKey? x, MonPgsqlConnectorTagAddressKey? y)
            {
                if (x == null && y == null) return 0;
                if (x == null) return -1;
                if (y == null) return 1;

                // Keys are ordered by the ordinal value of their key strings, and a null key sorts
                // before any non-null key.
                return string.Compare(x.GetKeyString(), y.GetKeyString(), StringComparison.Ordinal);
            }
        }
        #endregion

        #region Instance methods

        /// <summary>
        /// Returns the address key for the given address.
        /// </summary>
        /// <param name="address">the address</param>
        /// <returns>the key</returns>
        public static MonPgsqlConnectorTagAddressKey GetAddressKey(IMonCommonPgsqlConnectorTagAddress address)
        {
            return new MonPgsqlConnectorTagAddressKey(address.GetTagAddressTuple());
        }

        /// <summary>
        /// Translates a collection of data tag addresses to Pgsql connector tag addresses.
        /// </summary>
        /// <param name="addresses">the data addresses</param>
        /// <returns>a hash set of unique Pgsql connector tag addresses</returns>
        public static HashSet<MonPgsqlConnectorTagAddressKey> GetAddressKeys(IEnumerable<IMonCommonPgsqlConnectorTagAddress> addresses)
        {
            // unique addresses only
            HashSet<MonPgsqlConnectorTagAddressKey> returnTagAddresses = new HashSet<MonPgsqlConnectorTagAddressKey>();

            foreach (IMonCommonPgsqlConnectorTagAddress year in addresses)
            {
                // translate to connector address
                MonPgsqlConnectorTagAddressKey connectorTagAddress = MonPgsqlConnectorUtils.GetAddressKey(year);

                // unique addresses only
                if (!returnTagAddresses.Contains(connectorTagAddress))
                {
                    returnTagAddresses.Add(connectorTagAddress);
                }
            }

            return returnTagAddresses;
        }

        /// <summary>
        /// Returns the unique tag types that exist in the given sequence of keys.
        /// </summary>
        /// <param name="keys">the unique sequence of keys</param>
        /// <returns>the tag types</returns>
        public static string GetUniqueTagsSequence(IEnumerable<MonPgsqlConnectorTagAddressKey> keys)
        {
            // get tag names
            IEnumerable<string> tagTypes = keys.SelectMany(x => x.Select(y => y.TagKey));

            // construct comma-separated tags sequence
            return string.Join(SEQUENCE_SEPARATOR, tagTypes);
        }

        /// <summary>
        /// Returns the unique metric fields connided in the given connector tag addresses.
        /// </summary>
        /// <param name="addresses">the connector tag addresses</param>
        /// <returns>a comma-separated string containing the unique values</returns>
        public static string GetUniqueFieldsSequence(IEnumerable<IMonCommonPgsqlConnectorTagAddress> addresses)
        {
            // get metric fields
            List<string> uniqueFields = new List<string>();
            uniqueFields.AddRange
            (
                addresses.Select(x => x.FieldKey).Distinct(StringComparer.Ordinal)
            );

            // construct comma-separated tags sequence
            return string.Join(SEQUENCE_SEPARATOR, uniqueFields);
        }
        #endregion

        #region Static functions
        public static StringBuilder CreateFilter(MonPgsqlConnectorTagAddressKey[] keys)
        {
            // if there are no tag pairs, the return an always-true filter
            if (keys.Any(x => x.IsEmpty()))
            {
                // A single empty key is enough: the other keys are ignored and the filter matches
                // every row.
                return new StringBuilder(ANY_WHERE);
            }

            // An empty keys array skips this branch and the loop, so the result holds only spaces
            // and not ANY_WHERE.
            StringBuilder keysFilterBuilder = new StringBuilder();
            bool bFirst = true;
            foreach (MonPgsqlConnectorTagAddressKey k in keys)
            {
                List<string> tuples = GetTuplesAsStringList(k);

                // Each key's pairs are joined with AND inside parentheses, so the ORs added below
                // only combine whole keys.
                string keyFormat = string.Format(KEY_WHERE_FORMAT, string.Join(WHERE_AND, tuples));

                if (bFirst)
                {
                    keysFilterBuilder.Append(keyFormat);
                }
                else
                {
                    keysFilterBuilder.Append(WHERE_OR + keyFormat);
                }

                bFirst = false;
            }

            // The result is padded with one space on each side. For example, keys {a:'x', b:2} and
            // {c:'y'} give " (a='x' AND b=2) OR (c='y') ".
            return new StringBuilder(string.Format(WHERE_FORMAT, keysFilterBuilder));
        }

        private static List<string> GetTuplesAsStringList(MonPgsqlConnectorTagAddressKey k)
        {
            List<string> tupleBuilder = new List<string>();

            foreach (MonPgsqlTagPair pair in k)
            {
                string tupleKey = pair.TagKey;
                string tupleValue = pair.TagValue;
                MonDatabaseConnectorTupleDataType tupleType = pair.TupleType;

                switch (tupleType)
                {
                    case MonDatabaseConnectorTupleDataType.String:
                        tupleBuilder.Add(
                            $"{tupleKey}='{EscapeLiteral(tupleValue)}'");
                        break;
                    case MonDatabaseConnectorTupleDataType.Number:
                        // A Number value is written bare only if it parses as an invariant
                        // decimal. "1e3" and "-2.5" stay bare, while "12,5" or "n/a" are quoted
                        // like strings.
                        tupleBuilder.Add(IsNumber(tupleValue)
                            ? $"{tupleKey}={tupleValue}"
                            : $"{tupleKey}='{EscapeLiteral(tupleValue)}'");
                        break;
                    default:
                        // Only the String and Number tuple types are handled; any other type
                        // throws.
                        throw new ArgumentOutOfRangeException();
                }
            }

            return tupleBuilder;
        }

        private static string EscapeLiteral(string value)
        {
            // Single quotes are doubled so a value stays inside its quoted literal, for example
            // it's becomes it''s. A null value stays null and ends up as an empty literal ''.
            return value?.Replace("'", "''");
        }

        private static bool IsNumber(string value)
        {
            return decimal.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _);
        }
        #endregion
    }
}
