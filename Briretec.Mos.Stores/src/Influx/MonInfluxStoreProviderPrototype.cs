using System;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Stores;
using Briretec.Mos.Stores.Common;
using Briretec.Mos.Stores.Properties;
using Newtonsoft.Json;

namespace Briretec.Mos.Stores.Influx
{
    /// <summary>
    /// Represents the influx time series db store provider prototype object.
    /// </summary>
    public sealed class MonInfluxStoreProviderPrototype :
        MonTagsetStoreProviderPrototype<MonInfluxStoreProvider>, IMonInfluxStoreProviderPrototype
    {
        #region .ctor

        /// <summary>
        /// Copies every Influx-specific setting from the live provider so the prototype starts as
        /// an editable snapshot of it. The base constructor runs first and handles the common
        /// tagset settings. Any new provider property must be added here and in Fill, or edits to
        /// it are silently lost on the round trip.
        /// </summary>
        internal MonInfluxStoreProviderPrototype(MonInfluxStoreProvider original, MonPrototypeSettings settings)
            : base(original, settings)
        {
            // These nine assignments mirror the ones in Fill one for one. Keep the two lists in
            // step: a property copied here but not in Fill can be edited on the prototype yet
            // never reaches the created provider.
            this.CreateRetentionPolicy = original.CreateRetentionPolicy;
            this.Duration = original.Duration;
            this.DurationUnit = original.DurationUnit;
            this.ShardDuration = original.ShardDuration;
            this.ShardDurationUnit = original.ShardDurationUnit;
            this.ReplicationFactor = original.ReplicationFactor;
            this.RetentionPolicy = original.RetentionPolicy;
            this.Measurement = original.Measurement;
            this.AddDataSourceStatusTag = original.AddDataSourceStatusTag;
        }

        /// <summary>
        /// Used by Newtonsoft.Json when a prototype is read back. It takes only the original id,
        /// child prototypes and settings, so the Influx properties are left at their defaults here.
        /// They are filled afterwards from the serialized property values through their public
        /// setters.
        /// </summary>
        [JsonConstructor]
        private MonInfluxStoreProviderPrototype(MonTextId originalId, IMonObjectPrototype[] childPrototypes,
            MonPrototypeSettings settings)
            : base(originalId, childPrototypes, settings)
        {
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Creates an instance of the <see cref="MonInfluxStoreProvider"/>.
        /// </summary>
        /// <returns>
        /// The <see cref="MonInfluxStoreProvider"/> instance.
        /// </returns>
        /// <param name="owner">The owner.</param>
        /// <param name="newId">The identifier for the new instance.</param>
        /// <param name="options">The options for creating the store.</param>
        protected override MonInfluxStoreProvider CreateObject(MonStoreManager owner, MonTextId newId,
            MonInstanceOptions options)
        {
            // Creation goes through the owning store manager rather than a direct constructor
            // call, so the new provider is registered with that manager under newId.
            return owner.CreateStoreProviderInternal<MonInfluxStoreProvider>(newId, options);
        }

        /// <summary>
        /// Fills the new object instance with the attributes of the current prototype instance.
        /// </summary>
        /// <param name="newObject">The new object.</param>
        protected override void Fill(MonInfluxStoreProvider newObject)
        {
            // The base fill runs first so the common tagset settings are in place before the
            // Influx-specific values are applied on top of them.
            base.Fill(newObject);

            // The values are assigned through the provider's own setters, so any validation there
            // applies at this point. Measurement and RetentionPolicy are documented to throw on
            // null or empty strings, so a prototype holding such a value fails here rather than
            // when it is edited.
            newObject.CreateRetentionPolicy = this.CreateRetentionPolicy;
            newObject.Duration = this.Duration;
            newObject.DurationUnit = this.DurationUnit;
            newObject.ShardDuration = this.ShardDuration;
            newObject.ShardDurationUnit = this.ShardDurationUnit;
            newObject.ReplicationFactor = this.ReplicationFactor;
            newObject.RetentionPolicy = this.RetentionPolicy;
            newObject.Measurement = this.Measurement;
            newObject.AddDataSourceStatusTag = this.AddDataSourceStatusTag;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Create the new retention policy, if it doesn't exist. If true, the <see cref="MonInfluxStoreProvider.Duration"/> must be valid.
        /// </summary>
        /// <value>
        /// A boolean value indicating if retention policy should be created.
        /// </value>
        public bool CreateRetentionPolicy { get; set; }

        /// <summary>
        /// Determines how long influx keeps data – setting the duration to zero means infinite retention. Attaching a unit of "w" for weeks or "d" for days is supported. Multiple units of these are not supported, though "7d" is equivalent to "1w". The default is infinite retention. HERE IS THE INFLUX LINK: https://docs.influxdata.com/influxdb/v1.6/concepts/glossary/#duration
        /// </summary>
        /// <value>
        /// An int value indicating the duration.
        /// </value>
        public int Duration { get; set; }

        /// <summary>
        /// Defines time unit for the influx <see cref="MonInfluxStoreProvider.Duration"/> instance.
        /// </summary>
        /// <value>
        /// Supported time unit.
        /// </value>
        public MonInfluxRPDurationUnit DurationUnit { get; set; }

        /// <summary>
        /// Determines the time range covered by shard groups. By default the shard duration is determined by the RP duration. Non-standard shard duration values can prevent data from being dropped when the RP duration expires. Attaching a unit of "w" for weeks or "d" for days is supported. Multiple units of these are not supported, though "7d" is equivalent to "1w".
        /// </summary>
        /// <value>
        /// An int value indicating the duration.
        /// </value>
        public int ShardDuration { get; set; }

        /// <summary>
        /// Defines time unit for the influx <see cref="MonInfluxStoreProvider.ShardDuration"/> instance.
        /// </summary>
        /// <value>
        /// Supported time unit.
        /// </value>
        public MonInfluxRPDurationUnit ShardDurationUnit { get; set; }

        /// <summary>
        /// Determines how many independent data copies influx cluster will retain. Replication factors greater than two are redundant and do not further improve data availability or query performance.
        /// </summary>
        /// <value>
        /// An int value indicating the replication factor.
        /// </value>
        public int ReplicationFactor { get; set; }

        /// <summary>
        /// Gets or sets the measurement.
        /// </summary>
        /// <exception cref="ArgumentNullException">Thrown when the property value is null.</exception>
        /// <exception cref="ArgumentException">Thrown when the provided property value is in an invalid state relative to the owning object or when the provided property value is an empty string.</exception>
        /// <value>
        /// The measurement.
        /// </value>
        public string Measurement { get; set; }

        /// <summary>
        /// Gets or sets the influx the retention policy name. If not set, <see cref="P:Briretec.Mos.Core.ObjectModel.MonUniqueObjectBase`1.DisplayText"/> is used to generate the name.
        /// </summary>
        /// <exception cref="ArgumentNullException">Thrown when the property value is null.</exception>
        /// <exception cref="ArgumentException">Thrown when the provided property value is in an invalid state relative to the owning object or when the provided property value is an empty string.</exception>
        /// <value>
        /// The retention policy.
        /// </value>
        public string RetentionPolicy { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the data source status MoSys tag should be added to each written transaction.
        /// </summary>
        /// <value>
        /// A boolean value indicating if the 'outcome', 'started', 'completed' and 'reason' tags should be added to the transaction.
        /// </value>
        public bool AddDataSourceStatusTag { get; set; }

        #endregion
    }
}
