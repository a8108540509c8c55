/*
 * Turns InfluxDB JSON query responses into history values for each requested item. The JSON text
 * is loaded into a tree, and each result's series is matched to each item by comparing the series
 * tags with the item's tag set. From a matching series it finds the time, value and status
 * columns, then adds one value per row. Subclasses supply the tag set, data type, column names and
 * status decoding through the abstract members. Cancellation is checked after each row, series and
 * item, so a long response can be stopped partway through.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Runtime.History;
using Briretec.Mos.Core.Runtime.TaskDispatcher;
using Briretec.Mos.Stores.Influx.DataAddresses;
using Briretec.Mos.Stores.Runtime.Common.History;
using Newtonsoft.Json.Linq;

namespace Briretec.Mos.Stores.Runtime.Influx.History
{
    public abstract class MonInfluxHistoryParserTask<TDataSource, TItem, TBaseAddress, TIteration> :
        MonTagsetHistoryParserTask<TDataSource, TItem, TBaseAddress, TIteration, MonInfluxHistoryTemporaryResult>
        where TDataSource : IMonObjectPrototype
        where TItem : MonFixedHistoryItem<TBaseAddress>
        where TBaseAddress : IMonHistoryAddressPrototype
        where TIteration : MonInfluxHistoryParserArgs<TDataSource, TItem, TBaseAddress>

    {
        /// <summary>
        /// Must return the key that a series' tags, with empty values dropped, will equal when the
        /// series belongs to this item.
        /// </summary>
        protected abstract MonInfluxConnectorTagAddressKey GetTagSet(TIteration args, TItem fixedItem,
            TBaseAddress address);

        protected abstract MonDataType GetDataType(TBaseAddress address);
        protected abstract string GetValueFieldName(TBaseAddress address);
        protected abstract string GetStatusFieldName(TBaseAddress address);

        /// <summary>
        /// The columnIndex may be -1 when the response has no status column, so implementations
        /// have to handle a missing column.
        /// </summary>
        protected abstract MonRuntimeValueStatus GetStatusCode(MonReadHistoryParameters @params, TBaseAddress address,
            Newtonsoft.Json.Linq.JToken json,
            int columnIndex);

        protected MonInfluxHistoryParserTask(IMonTaskProducer producer, [NotNull] TIteration iteration,
            [CanBeNull] Action<MonQueuedCompleteCallbackArgs<TIteration>> completeCallback) : base(producer, iteration, completeCallback)
        {
        }

        protected override void ParseTemporaryResults(MonLegacyHistoryReadResult result,
            MonInfluxHistoryTemporaryResult input, TIteration args,
            IEnumerable<TItem> itemsPerResult)
        {
            Newtonsoft.Json.Linq.JObject data;

            // The JSON is stored in a StringBuilder, so it is converted to a string before it is
            // parsed.
            using (var reader = new Newtonsoft.Json.JsonTextReader(new StringReader(input.Json.ToString())))
            {
                data = Newtonsoft.Json.Linq.JObject.Load(reader);

                // JObject.Load reads only the first object. This loop reads through any text that
                // follows it before the reader is disposed.
                while (reader.Read())
                {
                }
            }

            foreach (var res in data["results"])
            {
                var series = res["series"];
                
                foreach (var fixedItem in itemsPerResult)
                {
                    var opcIndex = fixedItem.OpcIndex;
                    var address = fixedItem.Address;
                    var tags = GetTagSet(args, fixedItem, address);
                    var converter = fixedItem.ValueConverter;

                    // The value collection is fetched or created before the null check on series,
                    // so each item gets an entry even when a result has no series.
                    var values = result.GetOrAddHistoryValues(opcIndex, converter, GetDataType(address),
                        fixedItem.StartFrom,
                        fixedItem.Calculator);

                    if (series == null)
                    {
                        continue;
                    }
                    
                    foreach (var ser in series)
                    {
                        var tagJson = ser["tags"];
                        
                        var columns = ser["columns"];
                        var rows = ser["values"];

                        // A series with no columns or no rows adds nothing and is skipped.
                        if (columns == null || rows == null || !rows.HasValues)
                        {
                            continue;
                        }

                        // Tags with empty values are left out, so a series with tags host=a and
                        // zone="" gives a key containing only host=a.
                        MonInfluxConnectorTagAddressKey seriesTags;

                        if (tagJson == null)
                        {
                            // A series with no tags gets an empty key, which matches only items
                            // whose tag set is empty too.
                            seriesTags = new MonInfluxConnectorTagAddressKey(Array.Empty<IMonCommonInfluxConnectorTagAddressTuple>());
                        }
                        else
                        {
                            var cur = new List<IMonCommonInfluxConnectorTagAddressTuple>();
                            foreach (var th in tagJson)
                            {
                                var jProperty = (Newtonsoft.Json.Linq.JProperty) th;
                                var value = jProperty.Value.ToString();

                                if (!string.IsNullOrEmpty(value))
                                {
                                    var pair = new MonInfluxConnectorTagAddressTuplePrototype(MonPrototypeSettings.Deep);

                                    pair.TagKey = jProperty.Name;
                                    pair.TagValue = value;

                                    cur.Add(pair);
                                }
                            }

                            seriesTags = new MonInfluxConnectorTagAddressKey(cur);
                        }

                        // Every series is offered to every item; only a series whose tags equal
                        // the item's tag set is read for that item.
                        if (!tags.Equals(seriesTags))
                        {
                            continue;
                        }
                        
                        // A return of -1 means the column is missing. Without a time or value
                        // column a series gives no values for this item.
                        var timeIndex = Briretec.Mos.Stores.Runtime.Influx.Blocks.MonInfluxConnectorBlock.GetColumnIndex(columns, "time");

                        if (timeIndex == -1)
                        {
                            continue;
                        }

                        var valueIndex =
                            Briretec.Mos.Stores.Runtime.Influx.Blocks.MonInfluxConnectorBlock.GetColumnIndex(columns,
                                GetValueFieldName(address));

                        if (valueIndex == -1)
                        {
                            continue;
                        }

                        // No -1 check follows here; a missing status column is passed on to
                        // GetStatusCode as index -1.
                        var statusIndex = Briretec.Mos.Stores.Runtime.Influx.Blocks.MonInfluxConnectorBlock
                            .GetColumnIndex(columns,
                                GetStatusFieldName(address));

                        if (rows.First != null)
                        {
                            foreach (var row in rows)
                            {
                                // Each row is an array ordered like columns, so the indexes found
                                // above select the cells in every row.
                                var timestamp = row[timeIndex].Value<DateTime>();
                                var value = ((Newtonsoft.Json.Linq.JValue) row[valueIndex]).Value;
                                var status = GetStatusCode(args.Params, address, row, statusIndex);
                                
                                // The stage stored with the response tells the value collection
                                // which read stage this value came from.
                                values.AddValue(timestamp, value, status.Meaning, input.Stage);

                                args.Params.CancellationToken.ThrowIfCancellationRequested();
                            }
                        }

                        args.Params.CancellationToken.ThrowIfCancellationRequested();
                    }
                    args.Params.CancellationToken.ThrowIfCancellationRequested();
                }
            }
        }
    }
}
