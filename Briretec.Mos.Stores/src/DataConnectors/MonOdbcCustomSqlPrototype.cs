using Briretec.Mos.Core;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.SubDevice;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Stores.DataConnectors.Addresses;
using Newtonsoft.Json;

namespace Briretec.Mos.Stores.DataConnectors
{
    /// <summary>
    /// Represents a prototype of <see cref="MonOdbcCustomSql"/>.
    /// </summary>
    public class MonOdbcCustomSqlPrototype : MonCustomSqlRequesterPrototype<
            MonOdbcCustomSql>
        , IMonOdbcCustomSqlPrototype
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MonOdbcCustomSqlPrototype"/>
        /// class from the provided original.
        /// </summary>
        /// <param name="original">The original instance on which the new
        /// prototype should be based.</param>
        /// <param name="settings">Settings.</param>
        public MonOdbcCustomSqlPrototype(MonOdbcCustomSql original, MonPrototypeSettings settings)
            : base(original, settings)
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
        private MonOdbcCustomSqlPrototype(MonTextId originalId, IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings)
            : base(originalId, childPrototypes, settings)
        {
        }

        #endregion

        #region Overrides of MonCustomSqlRequesterPrototype<IMonConnectorPrototype>

        /// <inheritdoc />
        protected override MonOdbcCustomSql CreateObject(IMonDatabaseChannel owner, MonTextId newId, MonInstanceOptions options)
        {
            // The owner is cast to IMonDeviceBaseInternal so the query is created as a sub-device
            // of its channel; an owner that does not implement that interface makes the cast throw
            // InvalidCastException.
            var subDevice = ((IMonDeviceBaseInternal)owner).CreateSubDevice<MonOdbcCustomSql>(newId, options);
            // The sub-device is returned as created, with no further setup in this method.
            return subDevice;
        }

        /// <inheritdoc />
        public override MonConnectorType ConnectorType => MonConnectorType.Odbc;

        #endregion


    }}
