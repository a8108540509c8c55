/*
 * Builds the full InfluxQL text shared by the middle and right stages: the fields, the fully
 * qualified measurement, the stage's own time filter from GetTimeWhereText, the tag filter,
 * grouping, ordering and limit. Subclasses only swap the time filter. The tag and field parts come
 * from the Keys and Fields held by MonInfluxSql.
 */
namespace Briretec.Mos.Stores.Runtime.Influx.History
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using Briretec.Mos.Core.Runtime.History;
    using Briretec.Mos.Stores.Influx.DataAddresses;
    using Briretec.Mos.Stores.Runtime.Influx.Driver;
    using Briretec.Mos.Stores.Runtime.Influx.Driver.QL;

    #endregion

    public abstract class MonInfluxRawSql : MonInfluxSql
    {
        protected MonInfluxRawSql(
            MonReadHistoryParameters @params,
            MonHistoryContinuePoint continuePoint,
            MonInfluxQlIdentifier database,
            MonInfluxQlIdentifier retentionPolicy,
            MonInfluxQlIdentifier measurement,
            HashSet<MonInfluxConnectorTagAddressKey> keys,
            IEnumerable<string> fields)
            : base(@params, continuePoint, database, retentionPolicy, measurement, keys, fields)
        {
        }

        protected override StringBuilder GenerateQuery()
        {
            var wherePart =
                MonInfluxUtils.CreateTagsWhereClause(Keys, TagsetWhereStaticSql);

            // Each field name is escaped as an identifier, and exact duplicates of the escaped
            // text are dropped. So fields v, s, v reach GetUniqueFieldsSequence as the escaped v
            // and s.
            var fieldsPart = MonInfluxUtils.GetUniqueFieldsSequence(Fields
                .Select(x => new MonInfluxQlIdentifier(x))
                .Select(x => x.EscapedIdentifier)
                .Distinct(StringComparer.Ordinal)
                .ToList());

            var tagsPart = MonInfluxUtils.GetUniqueTagsSequence(Keys);

            var builder = new StringBuilder();

            // The parentheses stop any OR inside the tag clause from binding with the AND of the
            // time filter. GROUP BY on the tags splits the result into one series per tag set.
            builder.Append($@"SELECT {fieldsPart} FROM " +
                           $"{Database.EscapedIdentifier}." +
                           $"{RetentionPolicy.EscapedIdentifier}." +
                           $"{Measurement.EscapedIdentifier} " +
                           $"WHERE {GetTimeWhereText()} AND ({wherePart}) " +
                           $"GROUP BY {tagsPart} " +
                           $"ORDER BY {GetOrderModeText()} {GetLimitText()}");

            return builder;
        }

        /// <summary>
        /// No extra static condition is added to the tag where clause.
        /// </summary>
        protected override string TagsetWhereStaticSql => string.Empty;
    }
}
