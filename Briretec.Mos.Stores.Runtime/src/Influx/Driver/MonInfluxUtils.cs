using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using Briretec.Mos.Stores.Influx.DataAddresses;
using Briretec.Mos.Stores.Runtime.Influx.Driver.QL;

namespace Briretec.Mos.Stores.Runtime.Influx.Driver
{
    /// <summary>
    /// Escaping for the InfluxDB 1.x line protocol and InfluxQL, and the parts of the queries that
    /// select tag sets and fields.
    /// </summary>
    public static class MonInfluxUtils
    {
        public const string SEQUENCE_SEPARATOR = ",";
        public const string ANY_WHERE = "(1=1)";
        public const string WHERE_OR = " OR ";
        public const string WHERE_AND = " AND ";

        /// <summary>
        /// Puts a backslash before each character of the chosen kinds. The backslash itself is
        /// escaped first, so a value never ends in a lone escape.
        /// </summary>
        public static string EscapeChars(string value, bool commas, bool equalSigns, bool doubleQuotes, bool spaces, bool singleQuotes, bool backslashes)
        {
            if (value == null) return null;

            var sb = new StringBuilder(value.Length + 8);
            foreach (var c in value)
            {
                if ((backslashes && c == '\\') ||
                    (commas && c == ',') ||
                    (equalSigns && c == '=') ||
                    (doubleQuotes && c == '"') ||
                    (spaces && c == ' ') ||
                    (singleQuotes && c == '\''))
                {
                    sb.Append('\\');
                }

                sb.Append(c);
            }

            return sb.ToString();
        }

        /// <summary>
        /// A socket handler that HTTP clients of one channel share; each client created on it
        /// leaves the handler open.
        /// </summary>
        public static SocketsHttpHandler CreateSocketHandler()
        {
            return new SocketsHttpHandler
            {
                PooledConnectionLifetime = TimeSpan.FromMinutes(5),
                AutomaticDecompression = System.Net.DecompressionMethods.GZip | System.Net.DecompressionMethods.Deflate
            };
        }

        /// <summary>
        /// The unique tag sets of the addresses.
        /// </summary>
        public static HashSet<MonInfluxConnectorTagAddressKey> GetAddressKeys(IEnumerable<IMonCommonInfluxConnectorTagAddress> addresses)
        {
            var result = new HashSet<MonInfluxConnectorTagAddressKey>();
            foreach (var address in addresses)
            {
                result.Add(MonInfluxConnectorUtils.GetAddressKey(address));
            }

            return result;
        }

        /// <summary>
        /// One condition per tag set, joined with OR: ("k1"='v1' AND "k2"='v2') OR (...). A tag set
        /// without tags matches every series. The static part, when given, is added with AND.
        /// </summary>
        public static string CreateTagsWhereClause(IEnumerable<MonInfluxConnectorTagAddressKey> keys, string staticSql)
        {
            var conditions = new List<string>();
            foreach (var key in keys)
            {
                var pairs = key.Select(p => new MonInfluxQlIdentifier(p.TagKey).EscapedIdentifier + "=" + QuoteString(p.TagValue)).ToList();
                conditions.Add(pairs.Count == 0 ? ANY_WHERE : "(" + string.Join(WHERE_AND, pairs) + ")");
            }

            var where = conditions.Count == 0 ? ANY_WHERE : string.Join(WHERE_OR, conditions);

            if (!string.IsNullOrEmpty(staticSql))
            {
                where = "(" + where + ")" + WHERE_AND + staticSql;
            }

            return where;
        }

        /// <summary>
        /// The escaped field names, comma separated.
        /// </summary>
        public static string GetUniqueFieldsSequence(IList<string> escapedFields)
        {
            return string.Join(SEQUENCE_SEPARATOR, escapedFields);
        }

        /// <summary>
        /// The distinct tag keys of the tag sets, quoted and comma separated, for GROUP BY.
        /// </summary>
        public static string GetUniqueTagsSequence(IEnumerable<MonInfluxConnectorTagAddressKey> keys)
        {
            var tags = keys.SelectMany(x => x.Select(y => y.TagKey))
                .Distinct(StringComparer.Ordinal)
                .Select(x => new MonInfluxQlIdentifier(x).EscapedIdentifier)
                .ToList();

            // Without tags the series are still told apart by every tag they carry.
            return tags.Count == 0 ? "*" : string.Join(SEQUENCE_SEPARATOR, tags);
        }

        /// <summary>
        /// An InfluxQL string literal; an empty value matches series that lack the tag.
        /// </summary>
        private static string QuoteString(string value)
        {
            return "'" + EscapeChars(value ?? string.Empty, false, false, false, false, true, true) + "'";
        }
    }
}
