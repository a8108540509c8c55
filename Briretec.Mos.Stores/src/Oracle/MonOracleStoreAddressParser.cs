/*
 * Plugs Oracle address prototypes into the generic time-series address parser by overriding its
 * three factory methods for custom, hash and path addresses. Each override hands the given
 * settings unchanged to the matching Oracle prototype constructor.
 */
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Stores.Common;
using Briretec.Mos.Stores.Common.Addresses;
using Briretec.Mos.Stores.Oracle.TsAddresses;

namespace Briretec.Mos.Stores.Oracle
{
    /// <summary>
    /// The base parser's type argument names the Oracle address prototype interface through its
    /// namespace.
    /// </summary>
    public class MonOracleStoreAddressParser : MonTimeSeriesDbStoreAddressParser<Oracle.TsAddresses.IMonOracleAddressPrototype>
    {
        protected override IMonTimeSeriesDbStoreCustomAddressPrototype CreateCustomAddress(MonPrototypeSettings settings)
        {
            return new MonOracleStoreCustomAddressPrototype(settings);
        }

        protected override IMonTimeSeriesDbStoreHashAddressPrototype CreateHashAddress(MonPrototypeSettings settings)
        {
            return new MonOracleStoreHashAddressPrototype(settings);
        }

        protected override IMonTimeSeriesDbStorePathAddressPrototype CreatePathAddress(MonPrototypeSettings settings)
        {
            return new MonOracleStorePathAddressPrototype(settings);
        }
    }
}
