using System;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.StoreAddresses;
using Briretec.Mos.Core.Stores;
using Briretec.Mos.Core.TimeSeries;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Stores.Common.Addresses;
using Briretec.Mos.Stores.Influx.Addresses;
using Briretec.Mos.Stores.Pgsql;
using Briretec.Mos.Stores.Pgsql.TsAddresses;
using Briretec.Mos.Tests.Core;
using Xunit;

namespace Briretec.Mos.Tests.Stores
{
    /// <summary>
    /// The store addresses of time series: read from their text by the store of the series,
    /// checked by the rules of their properties.
    /// </summary>
    [Collection(MonTestContext.CollectionName)]
    public class MonStoreAddressTests
    {
        private static readonly MonPrototypeSettings Settings = MonPrototypeSettings.Deep;

        private static (MonPgsqlStoreProvider Store, MonTimeSeries Series) CreateStoreAndSeries()
        {
            var context = MonTestContext.CreateDefault(Guid.NewGuid());
            MonTestContext.Call(context.StoreManager, nameof(MonStoreManager.CreateStoreProvider), new MonTextId("PG"),
                MonReflectionUtils.GetShortQualifiedName(typeof(MonPgsqlStoreProvider)));
            var store = Assert.IsType<MonPgsqlStoreProvider>(Assert.Single(context.StoreManager.StoreProviders));
            MonTestContext.Call(context.TimeSeriesManager, nameof(MonTimeSeriesManager.CreateSeries), new MonTextId("TS1"));
            return (store, Assert.Single(context.TimeSeriesManager.TimeSeries));
        }

        /// <summary>
        /// Runs the validation rules of a property on a value, as the property setter does.
        /// </summary>
        private static void Validate(object owner, string property, object value)
        {
            foreach (var rule in owner.GetType().GetPropertyAttributesEx<MonPropertyValidationAttribute>(property, true))
            {
                var validator = rule.CreateValidatorInstance();
                try
                {
                    validator.ValidateValue(owner, value);
                }
                catch (Exception e)
                {
                    throw new MonValidationException(validator, value, e.Message, e, owner.GetType().GetProperty(property), owner);
                }
            }
        }

        [Fact]
        public void PathAndHashAddressesAreReadFromTheirMarkersOrTheSeries()
        {
            var (store, series) = CreateStoreAndSeries();

            // The markers in any case and the series' own path or key name the same address.
            var path = Assert.IsType<MonPgsqlStorePathAddressPrototype>(store.ParseAddress(series, "{path}", Settings));
            Assert.Equal(path, store.ParseAddress(series, " TS1 ", Settings));
            Assert.Equal(path, store.GetDefaultStoreAddress(series, Settings));
            Assert.Equal(path.GetHashCode(), store.ParseAddress(series, "{Path}", Settings).GetHashCode());

            var hash = Assert.IsType<MonPgsqlStoreHashAddressPrototype>(store.ParseAddress(series, "{HASH}", Settings));
            Assert.Equal(hash, store.ParseAddress(series, MonMosUtils.GetUniqueObjectKey(series), Settings));
            Assert.NotEqual<IMonStoreAddressPrototype>(path, hash);

            Assert.True(store.IsSupportedAddressTypes(typeof(MonPgsqlStorePathAddress), typeof(MonPgsqlStoreHashAddress)));
            Assert.False(store.IsSupportedAddressTypes(typeof(MonInfluxStorePathAddress)));
        }

        [Fact]
        public void CustomAddressKeepsItsKeyAndItsRules()
        {
            var (store, series) = CreateStoreAndSeries();

            var custom = Assert.IsType<MonPgsqlStoreCustomAddressPrototype>(store.ParseAddress(series, "line_4/pump+1", Settings));
            Assert.Equal("line_4/pump+1", custom.Key);
            Assert.Equal(custom.Key, custom.ToString());
            Validate(custom, nameof(custom.Key), custom.Key);

            Assert.Equal(custom, store.ParseAddress(series, "line_4/pump+1", Settings));
            Assert.NotEqual<IMonStoreAddressPrototype>(custom, store.ParseAddress(series, "line_4/Pump+1", Settings));
        }

        [Fact]
        public void BadAddressIsRefused()
        {
            var (store, series) = CreateStoreAndSeries();

            Assert.ThrowsAny<ArgumentException>(() => store.ParseAddress(series, " ", Settings));

            var custom = (IMonTimeSeriesDbStoreCustomAddressPrototype)store.ParseAddress(series, "key", Settings);
            Assert.Throws<MonValidationException>(() => Validate(custom, nameof(custom.Key), "line.4"));
            Assert.Throws<MonValidationException>(() => Validate(custom, nameof(custom.Key), " key"));
            Assert.Throws<MonValidationException>(() => Validate(custom, nameof(custom.Key), ""));
        }
    }
}
