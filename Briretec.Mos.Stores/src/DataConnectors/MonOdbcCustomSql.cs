using System.ComponentModel;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Stores.Common;
using Briretec.Mos.Stores.DataConnectors.Addresses;
using Briretec.Mos.Stores.DataConnectors.Runtime;
using Briretec.Mos.Stores.Metadata;
using Briretec.Mos.Core.Devices.SubDevice;


namespace Briretec.Mos.Stores.DataConnectors
{
    /// <summary>
    /// Represents a custom SQL query executed over an ODBC connection.
    /// </summary>
    [MonObjectMetadata(typeof(MonConnectorMetadata), propertyName: "OdbcProperties",
        propertyListMetaName: "ImplRequestPropertiesOrder")]
    [DisplayName("ODBC Query (custom)")]
    public class MonOdbcCustomSql : MonCustomSqlRequester<IMonOdbcCustomSqlRuntime, IMonOdbcChannel,
        MonOdbcCustomSqlPrototype, IMonConnectorAddress>, IMonOdbcCustomSql
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MonOdbcCustomSql"/> class.
        /// </summary>
        /// <param name="context">The owning context.</param>
        /// <param name="id">The object identifier.</param>
        /// <param name="options">Instance options.</param>
        protected MonOdbcCustomSql(IMonContext context, MonTextId id, MonInstanceOptions options)
            : base(context, id, options)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MonOdbcCustomSql"/> class
        /// from a stamp and its sub-devices.
        /// </summary>
        /// <param name="id">The object identifier.</param>
        /// <param name="stamp">The object stamp.</param>
        /// <param name="subDevices">The sub-devices.</param>
        protected MonOdbcCustomSql(MonTextId id, MonObjectStamp stamp, IMonSubDevice[] subDevices)
            : base(id, stamp, subDevices)
        {
        }

        #endregion

        #region Overrides of MonCustomSqlRequester<IMonConnectorAddress>

        /// <inheritdoc />
        protected override string DefaultTimestampName => "sample_timestamp";


        /// <inheritdoc />
        protected override MonTimestampOptions DefaultTimestampOptions => MonTimestampOptions.None;

        #region Overrides of MonCustomSqlRequester<IMonConnectorAddress>

        /// <inheritdoc />
        protected override IMonOdbcCustomSqlRuntime GetRuntimeInstanceImpl()
        {
            // The runtime counterpart is built by the factory from this object rather than
            // constructed here, so the runtime type is bound to IMonOdbcCustomSqlRuntime and each
            // call asks the factory for an instance.
            return MonRuntimeFactory.CreateInstance<IMonOdbcCustomSqlRuntime, MonOdbcCustomSql>(this);
        }

        #endregion

        #endregion

        #region Overrides of MonCustomSqlRequester<MonOdbcCustomSqlPrototype,IMonConnectorAddress>

        /// <inheritdoc />
        public override MonOdbcCustomSqlPrototype GetKnownPrototype(MonPrototypeSettings settings)
        {
            // Each call returns a new prototype holding this query and the given settings; the
            // prototype is what gets copied or saved and later turned back into a
            // MonOdbcCustomSql.
            return new MonOdbcCustomSqlPrototype(this, settings);
        }

        #endregion
        #region Overrides of MonCustomSqlRequester<IMonOdbcRequester,IMonConnectorAddress>

        /// <inheritdoc />
        public override MonConnectorType ConnectorType
        {
            // The connector type must stay Odbc and match the prototype's ConnectorType, since
            // both sides report the same kind for the same query.
            get { return MonConnectorType.Odbc; }
        }

        /// <inheritdoc />
        protected override string DefaultSchemaName => "";

        #endregion

    }
}
