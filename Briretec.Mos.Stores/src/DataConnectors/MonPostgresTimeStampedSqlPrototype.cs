using Briretec.Mos.Core.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using Briretec.Mos.Core.Devices;
using Newtonsoft.Json;

namespace Briretec.Mos.Stores.DataConnectors 
{
    /// <summary>
    /// Represents underlying prototype object for <see cref="MonPostgresTimeStampedSql"/>.
    /// </summary>
    public class MonPostgresTimeStampedSqlPrototype : MonTimeStampedSqlPrototype<MonPostgresTimeStampedSql>,
        IMonPostgresTimeStampedSqlPrototype
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MonPostgresTimeStampedSqlPrototype"/>
        /// class from the provided original.
        /// </summary>
        /// <param name="original">The original instance on which the new
        /// prototype should be based.</param>
        /// <param name="settings">Settings.</param>
        public MonPostgresTimeStampedSqlPrototype(MonPostgresTimeStampedSql original, MonPrototypeSettings settings) : base(original, settings)
        {
        }

        /// <summary>
        /// Constructor to recreate the prototype on export from a document.
        /// </summary>
        /// <remarks>
        /// This constructor is used by Json.Net method <see cref="Newtonsoft.Json.JsonSerializer.Deserialize(JsonReader)"/>.
        /// Please do not remove!
        /// </remarks>
        [SuppressMessage("Style", "IDE0051:Remove unused code", Justification = "<Pending>")]
        [JsonConstructor]
        internal MonPostgresTimeStampedSqlPrototype(MonTextId originalId, IMonObjectPrototype[] childPrototypes,
            MonPrototypeSettings settings) : base(originalId, childPrototypes, settings)
        {
        }

        #endregion

        #region Overrides of MonTimeStampedSqlPrototype<IMonPostgresChannel>

        /// <inheritdoc />
        protected override MonPostgresTimeStampedSql CreateObject(IMonDatabaseChannel owner, MonTextId newId,
            MonInstanceOptions options)
        {
            // The owner is cast to IMonDeviceBaseInternal so the query is created as a sub-device
            // of its PostgreSQL channel; other owners make the cast throw InvalidCastException.
            var schema = ((IMonDeviceBaseInternal)owner).CreateSubDevice<MonPostgresTimeStampedSql>(newId, options);
            // The object is returned unchanged; its schema and timestamp defaults come from the
            // overrides on MonPostgresTimeStampedSql.
            return schema;
        }

        /// <inheritdoc />
        public override MonConnectorType ConnectorType => MonConnectorType.Postgres;

        #endregion
    }
}
