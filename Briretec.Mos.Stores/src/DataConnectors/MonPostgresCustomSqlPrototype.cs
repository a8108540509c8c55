/*
 * Prototype of the PostgreSQL custom SQL requester. It is built either from a live object or by
 * Json.NET from an original id, child prototypes and settings. CreateObject turns it back into a
 * sub-device of an owning channel.
 */
using Newtonsoft.Json;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Stores.Metadata;
#region Metadata
namespace Briretec.Mos.Stores.DataConnectors
{
    #endregion
    public class MonPostgresCustomSqlPrototype : MonCustomSqlRequesterPrototype<MonPostgresCustomSql>, IMonPostgresCustomSqlPrototype
    {
        public MonPostgresCustomSqlPrototype(MonPostgresCustomSql original, MonPrototypeSettings settings) : base(original, settings)
        {
        }

        /// <summary>
        /// Private and marked as the JSON constructor, so Newtonsoft.Json uses it when
        /// deserializing.
        /// </summary>
        [JsonConstructor]
        private MonPostgresCustomSqlPrototype(MonTextId originalId, IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings) : base(originalId, childPrototypes, settings)
        {
        }

        protected override MonPostgresCustomSql CreateObject(IMonDatabaseChannel owner, MonTextId newId, MonInstanceOptions options)
        {
            // An owner that does not implement IMonDeviceBaseInternal makes this cast throw
            // InvalidCastException.
            return ((IMonDeviceBaseInternal)owner).CreateSubDevice<MonPostgresCustomSql>(newId, options);
        }

        public override MonConnectorType ConnectorType => MonConnectorType.Postgres;
    }
}
