/*
 * Prototype for Influx 2.x custom requesters. CreateObject has the owning channel create the
 * sub-device, and the JSON constructor serves deserialization.
 */
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Devices;
using Newtonsoft.Json;

namespace Briretec.Mos.Stores.DataConnectors
{
    public class MonInflux2XCustomSqlPrototype : MonCustomSqlRequesterPrototype<MonInflux2XCustomSql>, IMonInflux2XCustomSqlPrototype
    {
        public MonInflux2XCustomSqlPrototype(MonInflux2XCustomSql original, MonPrototypeSettings settings) : base(original, settings)
        {
        }

        /// <summary>
        /// The constructor is private, but this attribute lets Newtonsoft's deserializer call it
        /// anyway.
        /// </summary>
        [JsonConstructor]
        MonInflux2XCustomSqlPrototype(MonTextId originalId, IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings) : base(originalId, childPrototypes, settings)
        {
        }

        protected override MonInflux2XCustomSql CreateObject(IMonDatabaseChannel owner, MonTextId newId, MonInstanceOptions options)
        {
            // The cast throws InvalidCastException if the owner channel does not implement
            // IMonDeviceBaseInternal.
            return ((IMonDeviceBaseInternal)owner).CreateSubDevice<MonInflux2XCustomSql>(newId, options);
        }

        public override MonConnectorType ConnectorType => MonConnectorType.Influx2X;
    }
}
