/*
 * Gives Json.NET a private constructor for rebuilding a PostgreSQL store path address prototype
 * from serialized child prototypes and settings, passing both straight to the base class.
 */
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.TimeSeries;
using Briretec.Mos.Stores.Common.Addresses;
using Newtonsoft.Json;

namespace Briretec.Mos.Stores.Pgsql.TsAddresses
{
    public sealed partial class MonPgsqlStorePathAddressPrototype : MonTimeSeriesDbStorePathAddressPrototype<MonPgsqlStorePathAddress>, IMonPgsqlStoreAddressPrototype
    {
        [JsonConstructor]
        MonPgsqlStorePathAddressPrototype(IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings)
            : base(childPrototypes, settings)
        {
        }
    }
}
