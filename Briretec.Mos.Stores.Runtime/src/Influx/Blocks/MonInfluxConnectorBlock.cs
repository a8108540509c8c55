using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;
using Briretec.Mos.Core.Devices.Runtime.PollingGroups;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Stores.Influx;
using Briretec.Mos.Stores.Influx.DataAddresses;
using Briretec.Mos.Stores.Runtime.Influx.Driver;
using Briretec.Mos.Stores.Runtime.Influx.Driver.QL;
using Briretec.Mos.Stores.Runtime.Influx.Services;
using Newtonsoft.Json.Linq;

namespace Briretec.Mos.Stores.Runtime.Influx.Blocks
{
    /// <summary>
    /// A polling group of InfluxDB connector tags of one set of tag keys: one query reads the last
    /// value of each field of every tag set in the group.
    /// </summary>
    public class MonInfluxConnectorBlock : MonAggregatedCountGroup<MonInfluxConnectorBundle, MonInfluxConnectorPrototype,
        MonInfluxConnectorTagAddressPrototype, MonInfluxConnectorTagAddressKey>
    {
        public MonInfluxConnectorBlock(IMonRuntimeDeviceBase owner) : base(owner)
        {
        }

        /// <summary>
        /// The position of the named column in the columns of a series; -1 when there is none.
        /// </summary>
        public static int GetColumnIndex(JToken columns, string name)
        {
            if (columns == null) return -1;

            var index = 0;
            foreach (var column in columns)
            {
                if (string.Equals(column.ToString(), name, StringComparison.Ordinal))
                {
                    return index;
                }

                index++;
            }

            return -1;
        }

        protected override async Task<MonAddressValueSetCollection> PollCoreAsync(
            MonPollOptions<MonInfluxConnectorPrototype, MonInfluxConnectorBundle> @params)
        {
            var prototype = @params.Device;
            var start = DateTime.UtcNow;
            var addresses = Addresses.Keys.ToList();
            var values = new MonAddressValueSetKeyedCollection<MonInfluxConnectorTagAddressPrototype>();

            var keys = MonInfluxUtils.GetAddressKeys(addresses);
            var fields = addresses.Select(x => x.FieldKey).Distinct(StringComparer.Ordinal).ToList();

            // SELECT last("f1") AS "f1", ... FROM "db"."rp"."m" WHERE (tags) GROUP BY "k1", ...
            var sql = new StringBuilder("SELECT ");
            sql.Append(string.Join(MonInfluxUtils.SEQUENCE_SEPARATOR, fields.Select(x =>
            {
                var field = new MonInfluxQlIdentifier(x).EscapedIdentifier;
                return "last(" + field + ") AS " + field;
            })));
            sql.Append(" FROM ").Append(new MonInfluxQlIdentifier(prototype.Database).EscapedIdentifier).Append('.');
            if (!string.IsNullOrWhiteSpace(prototype.RetentionPolicy))
            {
                sql.Append(new MonInfluxQlIdentifier(prototype.RetentionPolicy).EscapedIdentifier);
            }

            sql.Append('.').Append(new MonInfluxQlIdentifier(prototype.Measurement).EscapedIdentifier);
            sql.Append(" WHERE ").Append(MonInfluxUtils.CreateTagsWhereClause(keys, string.Empty));
            sql.Append(" GROUP BY ").Append(MonInfluxUtils.GetUniqueTagsSequence(keys));

            var driver = Owner.GetService<MonInfluxClientService>().Get(prototype);
            var response = await driver.ExecuteQueryAsync(@params.CancellationToken, sql).ConfigureAwait(false);
            var json = JObject.Parse(response.Content.ToString());

            foreach (var result in json["results"] ?? new JArray())
            {
                foreach (var series in result["series"] ?? new JArray())
                {
                    var columns = series["columns"];
                    var rows = series["values"];
                    if (columns == null || rows == null || !rows.HasValues)
                    {
                        continue;
                    }

                    var seriesKey = GetSeriesKey(series["tags"]);
                    var row = rows.First;

                    foreach (var address in addresses)
                    {
                        if (!MonInfluxConnectorUtils.GetAddressKey(address).Equals(seriesKey))
                        {
                            continue;
                        }

                        var index = GetColumnIndex(columns, address.FieldKey);
                        if (index < 0 || row[index] == null || row[index].Type == JTokenType.Null)
                        {
                            continue;
                        }

                        var value = ((JValue) row[index]).Value;
                        values.AddOrUpdate(address, MonRawValueState.FromValue(address.DataType, false, value, MonValueStatus.Good, start), Addresses[address]);
                    }
                }
            }

            // A tag without a value in the database gets no data.
            foreach (var address in addresses.Where(x => !values.Contains(x)))
            {
                values.AddOrUpdate(address, MonRawValueState.CreateWithoutValue(address.DataType, MonValueStatus.BadNoData, start), Addresses[address]);
            }

            return new MonAddressValueSetCollection(values);
        }

        /// <summary>
        /// The tag set of a series of a reply; empty tag values are left out, as the line protocol
        /// has none.
        /// </summary>
        private static MonInfluxConnectorTagAddressKey GetSeriesKey(JToken tags)
        {
            var tuples = new List<IMonCommonInfluxConnectorTagAddressTuple>();
            if (tags != null)
            {
                foreach (var property in tags.Children<JProperty>())
                {
                    var value = property.Value.ToString();
                    if (string.IsNullOrEmpty(value)) continue;

                    var pair = new MonInfluxConnectorTagAddressTuplePrototype(MonPrototypeSettings.Deep);
                    pair.TagKey = property.Name;
                    pair.TagValue = value;
                    tuples.Add(pair);
                }
            }

            return new MonInfluxConnectorTagAddressKey(tuples);
        }
    }
}
