using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Stores.Common;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.DataAddress;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace Briretec.Mos.Stores.DataConnectors
{
    /// <summary>
    /// Represents underlying prototype object for <see cref="MonPostgresChannel"/>.
    /// </summary>
    public class MonPostgresChannelPrototype : MonDatabaseChannelPrototype<IMonPostgresChannel>,
        IMonPostgresChannelPrototype
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MonPostgresChannelPrototype"/>
        /// class.
        /// </summary>
        /// <param name="original">The original object to base this prototype
        /// on.</param>
        /// <param name="settings">Prototype settings.</param>
        public MonPostgresChannelPrototype(IMonPostgresChannel original, MonPrototypeSettings settings) : base(original, settings)
        {
        }

        /// <summary>
        /// Constructor to recreate the prototype on export from a document.
        /// </summary>
        /// <remarks>
        /// This constructor is used by Json.Net method <see cref="Newtonsoft.Json.JsonSerializer.Deserialize(JsonReader)"/>.
        /// Please do not remove!
        /// </remarks>
        [JsonConstructor]
        private MonPostgresChannelPrototype(MonTextId originalId, IMonObjectPrototype[] childPrototypes,
            MonPrototypeSettings settings) : base(originalId, childPrototypes, settings)
        {
        }

        #endregion

        #region Overrides of MonDeviceModelTemplate<IMonPostgresChannel>

        /// <inheritdoc />
        protected override IMonPostgresChannel CreateObject(IMonDeviceGroup owner, MonTextId newId, MonInstanceOptions options)
        {
            // The owner is cast to IMonDeviceGroupInternal so the channel is created as a device
            // inside its group; an owner without that interface makes the cast throw
            // InvalidCastException.
            var device = ((IMonDeviceGroupInternal)owner).CreateDeviceInternal<MonPostgresChannel>(newId, options);
            // Unlike the query prototypes, this creates a top-level device in a group, not a
            // sub-device of a channel.
            return device;
        }

        #endregion

        #region Overrides of MonDatabaseDeviceModelTemplate<IMonPostgresChannel>

        /// <inheritdoc />
        public override MonConnectorType ConnectorType => MonConnectorType.Postgres;

        #endregion
    }

}
