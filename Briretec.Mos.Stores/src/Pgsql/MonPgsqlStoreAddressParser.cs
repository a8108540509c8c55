/*
 * Supplies the PostgreSQL address prototypes to the shared parser. Each factory builds a new
 * prototype from the given settings, and the base class chooses which factory to call and casts
 * the result to IMonPgsqlStoreAddressPrototype.
 */
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Stores.Common;
using Briretec.Mos.Stores.Common.Addresses;
using Briretec.Mos.Stores.Pgsql.TsAddresses;

namespace Briretec.Mos.Stores.Pgsql
{
    public class MonPgsqlStoreAddressParser : MonTimeSeriesDbStoreAddressParser
        <IMonPgsqlStoreAddressPrototype>
    {
        protected override IMonTimeSeriesDbStoreCustomAddressPrototype CreateCustomAddress(
            MonPrototypeSettings settings)
        {
            // The base class casts this to the custom-address interface and sets its Key from the
            // input.
            return new MonPgsqlStoreCustomAddressPrototype(settings);
        }

        protected override IMonTimeSeriesDbStoreHashAddressPrototype CreateHashAddress(
            MonPrototypeSettings settings)
        {
            return new MonPgsqlStoreHashAddressPrototype(settings);
        }

        protected override IMonTimeSeriesDbStorePathAddressPrototype CreatePathAddress(
            MonPrototypeSettings settings)
        {
            return new MonPgsqlStorePathAddressPrototype(settings);
        }
    }
}
