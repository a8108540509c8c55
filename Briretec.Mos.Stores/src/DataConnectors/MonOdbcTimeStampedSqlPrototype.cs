using Newtonsoft.Json;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Stores.Common;

namespace Briretec.Mos.Stores.DataConnectors
{
    /// <summary>
    /// Immutable prototype class for an <see cref="MonOdbcTimeStampedSql">object</see>,
    /// expressing initial state and how to create an <see cref="IMonOdbcTimeStampedSql">instance</see>
    /// of it.
    /// </summary>
    public class MonOdbcTimeStampedSqlPrototype
        : MonTimeStampedSqlPrototype<MonOdbcTimeStampedSql>, IMonOdbcTimeStampedSqlPrototype
    {
        #region ctor/cctor

        /// <summary>
        /// Creates a new <see cref="MonOdbcTimeStampedSqlPrototype"/>, based on the <see cref="MonOdbcTimeStampedSql"/> passed.
        /// For more details, see <see cref="MonPrototype{T}.MonPrototype(T,MonPrototypeSettings)" />.
        /// </summary>
        public MonOdbcTimeStampedSqlPrototype ( MonOdbcTimeStampedSql original, MonPrototypeSettings settings )
            : base( original, settings )
        { }

        /// <summary>
        /// Used by Newtonsoft.Json when reading a stored prototype. It is internal, so only this
        /// assembly can construct one directly from these parts.
        /// </summary>
        [JsonConstructor]
        internal MonOdbcTimeStampedSqlPrototype
            (MonTextId originalId,
            IMonObjectPrototype[] childPrototypes,
            MonPrototypeSettings settings )
            : base( originalId, childPrototypes, settings )
        { }

        #endregion

        #region local methods

        /// <summary>
        /// The query is created as a sub-device of the owning channel. The cast throws
        /// InvalidCastException if the owner does not implement IMonDeviceBaseInternal.
        /// </summary>
        override protected MonOdbcTimeStampedSql CreateObject ( IMonDatabaseChannel owner, MonTextId newId, MonInstanceOptions options )
        {
            return ( (IMonDeviceBaseInternal)owner ).CreateSubDevice<MonOdbcTimeStampedSql>( newId, options );
        }
        #endregion

        #region -- IMonCommonTimeStampedSql Members --

        /// <summary>
        /// Keeps the prototype's kind equal to the ODBC query it copies.
        /// </summary>
        public override MonConnectorType ConnectorType => MonConnectorType.Odbc;

        #endregion // IMonOdbcTimeStampedSqlPrototype Members
    }

}
