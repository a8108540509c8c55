/*
 * Gives the shared time-series address parser the Influx prototypes it needs. For each kind of
 * address, whether custom, hash or path, there is a factory method that returns a new Influx
 * prototype built with the given settings.
 */
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Stores.Common;
using Briretec.Mos.Stores.Common.Addresses;
using Briretec.Mos.Stores.Influx.Addresses;

namespace Briretec.Mos.Stores.Influx
{
    /// <summary>
    /// <para lang="tr">InfluxDB veri deposu için adres ayrıştırıcı sınıfı</para>
    /// </summary>
    public class MonInfluxStoreAddressParser : MonTimeSeriesDbStoreAddressParser<IMonInfluxStoreAddressPrototype>
    {
        /// <inheritdoc />
        protected override IMonTimeSeriesDbStoreCustomAddressPrototype CreateCustomAddress(MonPrototypeSettings settings)
        {
            // Returns the Influx prototype for custom addresses.
            return new MonInfluxStoreCustomAddressPrototype(settings);
        }

        /// <inheritdoc />
        protected override IMonTimeSeriesDbStoreHashAddressPrototype CreateHashAddress(MonPrototypeSettings settings)
        {
            // Returns the Influx prototype for hash addresses.
            return new MonInfluxStoreHashAddressPrototype(settings);
        }

        /// <inheritdoc />
        protected override IMonTimeSeriesDbStorePathAddressPrototype CreatePathAddress(MonPrototypeSettings settings)
        {
            // Returns the Influx prototype for path addresses.
            return new MonInfluxStorePathAddressPrototype(settings);
        }
    }
}
