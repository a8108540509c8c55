/*
 * Turns a text setting into a Mongo address prototype: a hash prototype for the "{Hash}" token or
 * the series' unique key, otherwise a custom prototype keyed by the text.
 */
using System;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.TimeSeries;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Stores.Properties;

namespace Briretec.Mos.Stores.Mongo.Addresses
{
    public static class MonMongoStoreAddressParser
    {
        public static IMonMongoStoreAddressPrototype ThrowOrParse(MonTimeSeries timeSeries, string input,
            MonPrototypeSettings settings)
        {
            // Null, empty or whitespace-only input throws instead of giving a prototype.
            if (string.IsNullOrWhiteSpace(input))
                throw new ArgumentException(Resources.Error_MonMongoTimeSeriesStoreAddressParser_ThrowOrParse_Input_string_can_t_be_empty);

            var text = input.Trim();
            var key = MonMosUtils.GetUniqueObjectKey(timeSeries);

            // The token matches in any case but the key must match exactly, so "{hash}" gives a
            // hash prototype while a key differing only in case gives a custom one.
            if (text.Equals("{Hash}", StringComparison.OrdinalIgnoreCase) ||
                text.Equals(key, StringComparison.Ordinal))
                return new MonMongoStoreHashAddressPrototype(settings);

            // Key takes the untrimmed input, so surrounding spaces stay in the custom key even
            // though matching used trimmed text.
            return new MonMongoStoreCustomAddressPrototype(settings)
            {
                Key = input
            };
        }
    }
}
