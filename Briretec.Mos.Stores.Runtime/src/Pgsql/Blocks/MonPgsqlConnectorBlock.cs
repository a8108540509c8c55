/*
 * Groups PostgreSQL connector tag addresses under one device for aggregated-count polling. From
 * the current address keys it caches a filter, a tag sequence, a field sequence and an item count.
 * These are rebuilt when the block is constructed and after each attach or detach. Polling through
 * this block throws NotSupportedException. Private helpers map reader columns to ordinals and turn
 * key cells into strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Security;
using System.Threading.Tasks;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;
using Briretec.Mos.Core.Devices.Runtime.PollingGroups;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Stores.Connectors;
using Briretec.Mos.Stores.Pgsql;
using Briretec.Mos.Stores.Pgsql.DataAddresses;
using Briretec.Mos.Stores.Runtime.Pgsql.Dispatchers;
using Npgsql;

namespace Briretec.Mos.Stores.Runtime.Pgsql.Blocks
{
    public class MonPgsqlConnectorBlock : MonAggregatedCountGroup<MonPgsqlConnectorBundle, MonPgsqlConnectorPrototype,
        MonPgsqlConnectorTagAddressPrototype, MonPgsqlConnectorTagAddressKey>
    {
        /// <summary>
        /// This field and the three after it are derived only by GenerateQueryData. They match the
        /// address set only as long as every change goes through the interceptors below.
        /// </summary>
        private int _itemsCount;
        private string _filter;
        private string _keys;
        private string _fields;
        private readonly RemoteCertificateValidationCallback _certificateValidation;

        public MonPgsqlConnectorBlock(IMonRuntimeDeviceBase owner, RemoteCertificateValidationCallback certificateValidation) : base(owner)
        {
            _certificateValidation = certificateValidation;
            // Runs once before any attach, so the cached fields are set from whatever Addresses
            // holds at construction.
            GenerateQueryData();
        }

        protected override void AfterAttachInterceptor(
            MonObtainerModifyInfo<MonPgsqlConnectorTagAddressPrototype> args)
        {
            // The base runs first, so Addresses already includes the new address when the query
            // data is rebuilt.
            base.AfterAttachInterceptor(args);
            GenerateQueryData();
        }

        protected override void AfterDetachInterceptor(
            MonObtainerModifyInfo<MonPgsqlConnectorTagAddressPrototype> args)
        {
            // The base runs first, so the removed address is gone from Addresses before the
            // rebuild.
            base.AfterDetachInterceptor(args);
            GenerateQueryData();
        }


        protected override async Task<MonAddressValueSetCollection> PollCoreAsync(
            MonPollOptions<MonPgsqlConnectorPrototype, MonPgsqlConnectorBundle> @params)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Maps each column name to its ordinal. Dictionary.Add throws ArgumentException if two
        /// result columns share a name, for example two columns both named value.
        /// </summary>
        private static Dictionary<string, int> CreateColumnsIndexes(NpgsqlDataReader reader)
        {
            var res = new Dictionary<string, int>();
            var schema = reader.GetColumnSchema();
            for (var i = 0; i < schema.Count; i++)
            {
                res.Add(schema[i].ColumnName, i);
            }

            return res;
        }


        /// <summary>
        /// A String tuple is read as is. A Number tuple is read as int and formatted, so 42 becomes
        /// "42". Any other tuple type returns an empty string.
        /// </summary>
        private static string GetKeyValue(NpgsqlDataReader reader, int column,
            MonDatabaseConnectorTupleDataType tupleType)
        {
            var key = string.Empty;
            if (tupleType == MonDatabaseConnectorTupleDataType.String)
            {
                key = reader.GetFieldValue<string>(column);
            }

            if (tupleType == MonDatabaseConnectorTupleDataType.Number)
            {
                key = reader.GetFieldValue<int>(column).ToString();
            }

            return key;
        }

        /// <summary>
        /// Pairs an address and its key with the state bundle read for it. Only Result can be
        /// replaced after construction.
        /// </summary>
        private class MonKeyReadValueTuple
        {
            public MonKeyReadValueTuple(MonPgsqlConnectorTagAddressKey key, MonPgsqlConnectorTagAddressPrototype address,
                [JetBrains.Annotations.NotNull] MonRawStateBundle result)
            {
                Key = key;
                Address = address;
                Result = result;
            }

            public MonPgsqlConnectorTagAddressKey Key { get; private set; }
            public MonPgsqlConnectorTagAddressPrototype Address { get; private set; }
            public MonRawStateBundle Result { get; set; }
        }

        private void GenerateQueryData()
        {
            var addresses = Addresses.Select(x => x.Key)
                .ToList();
            var uniqueKeys = MonPgsqlConnectorUtils.GetAddressKeys(addresses);

            _filter = MonPgsqlConnectorUtils.CreateFilter(uniqueKeys.ToArray()).ToString();
            _keys = MonPgsqlConnectorUtils.GetUniqueTagsSequence(uniqueKeys);
            _fields = MonPgsqlConnectorUtils.GetUniqueFieldsSequence(addresses);

            // Counts the entries returned by GetAddressKeys rather than the addresses, so it can
            // differ from the number of addresses.
            _itemsCount = uniqueKeys.Count;
        }
    }
}
