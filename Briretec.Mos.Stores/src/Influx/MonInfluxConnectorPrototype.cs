/*
 * Defines the editable prototype of an Influx connector device, which adds a retention policy and
 * a measurement to the shared database connector settings. Building it from a connector copies
 * both values. Fill writes them back onto a new connector, and CreateObject makes that connector
 * in the owning device group.
 */
using Briretec.Mos.Core;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Stores.Connectors;
using Briretec.Mos.Stores.Pgsql;
using Briretec.Mos.Stores.Pgsql.DataAddresses;
using Newtonsoft.Json;

namespace Briretec.Mos.Stores.Influx
{
    /// <summary>
    /// <para lang="en">Influx connector device</para>
    /// <para lang="tr">Influx bağlantı aygıtı tanımı</para>
    /// </summary>
    public sealed class MonInfluxConnectorPrototype : MonDatabaseConnectorPrototype<MonInfluxConnector>,
                                                       IMonCommonInfluxConnector
    {
        /// <summary>
        /// This field backs RetentionPolicy. It is null until it is set or copied from a connector.
        /// </summary>
        private string retentionPolicy;

        /// <summary>
        /// This field backs Measurement, with the same null start as retentionPolicy.
        /// </summary>
        private string measurement;

        /// <summary>
        /// The base constructor runs first, and then the two Influx-only values are copied from the
        /// original connector.
        /// </summary>
        internal MonInfluxConnectorPrototype(MonInfluxConnector original, MonPrototypeSettings settings)
            : base(original, settings)
        {
            RetentionPolicy = original.RetentionPolicy;
            Measurement = original.Measurement;
        }

        /// <summary>
        /// Here only the base values are set. Newtonsoft.Json then fills RetentionPolicy and
        /// Measurement through their public setters.
        /// </summary>
        [JsonConstructor]
        private MonInfluxConnectorPrototype(MonTextId originalId, IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings)
            : base(originalId, childPrototypes, settings)
        {

        }

        /// <inheritdoc />
        protected override MonInfluxConnector CreateObject(IMonDeviceGroup owner, MonTextId newId, MonInstanceOptions options)
        {
            // The cast throws InvalidCastException if the owner does not implement
            // IMonDeviceGroupInternal.
            return ((IMonDeviceGroupInternal)owner).CreateDeviceInternal<MonInfluxConnector>(newId, options);
        }

        /// <inheritdoc />
        protected override void Fill(MonInfluxConnector newObject)
        {
            // The base values are filled first, and then the Influx values are written onto the
            // new connector.
            base.Fill(newObject);

            newObject.RetentionPolicy = RetentionPolicy;
            newObject.Measurement = Measurement;
        }

        

        /// <summary>
        /// This is a plain pass-through: nothing is checked, and null or empty values are kept as
        /// given.
        /// </summary>
        public string RetentionPolicy
        {
            get => retentionPolicy;

            set => retentionPolicy = value;
        }

        public string Measurement
        {
            get => measurement;

            set => measurement = value;
        }
    }
}
