using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Briretec.Mos.Core;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Stores.Common;
using Briretec.Mos.Stores.DataConnectors.Addresses;
using Briretec.Mos.Stores.DataConnectors.Runtime;
using Briretec.Mos.Stores.Metadata;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.Devices.SubDevice;

namespace Briretec.Mos.Stores.DataConnectors
{
    /// <summary>
    /// Sample Time-Stamped SQL query - collects time-stamped samples from a data source.
    /// </summary>
    [MonObjectMetadata(typeof(MonConnectorMetadata), propertyName: "PostgresProperties",
        propertyListMetaName: "ImplRequestPropertiesOrder")]
    [DisplayName("PostgreSQL Query (timestamped)")]
    public class MonPostgresTimeStampedSql : MonTimeStampedSql<IMonPostgresTimeSeriesDataSetRuntime, IMonPostgresChannel,
         MonPostgresTimeStampedSqlPrototype, IMonConnectorAddress>, IMonPostgresTimeStampedSql
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MonPostgresTimeStampedSql"/> class.
        /// </summary>
        /// <param name="context">The owning context.</param>
        /// <param name="id">The object identifier.</param>
        /// <param name="options">Instance options.</param>
        protected MonPostgresTimeStampedSql(IMonContext context, MonTextId id, MonInstanceOptions options)
            : base(context, id, options)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MonPostgresTimeStampedSql"/> class
        /// from a stamp and its sub-devices.
        /// </summary>
        /// <param name="id">The object identifier.</param>
        /// <param name="stamp">The object stamp.</param>
        /// <param name="subDevices">The sub-devices.</param>
        protected MonPostgresTimeStampedSql(MonTextId id, MonObjectStamp stamp, IMonSubDevice[] subDevices)
            : base(id, stamp, subDevices)
        {
        }

        #endregion

        #region Overrides of MonSampleDataSet<IMonPostgresTimeSeriesDataSetRuntime,IMonPostgresSubDevice,MonPostgresDataSetPrototype>

        /// <inheritdoc />
        protected override string DefaultSchemaName => "public";

        /// <inheritdoc />
        protected override string DefaultTimestampName => "sample_timestamp";


        /// <inheritdoc />
        protected override MonTimestampOptions DefaultTimestampOptions => MonTimestampOptions.None;

        #endregion

        #region Overrides of MonTimeStampedSql<IMonPostgresChannel, MonPostgresTimeStampedSqlPrototype>

        /// <inheritdoc />
        public override MonPostgresTimeStampedSqlPrototype GetKnownPrototype(MonPrototypeSettings settings)
        {
            // A new prototype built from this query and the given settings is returned on each
            // call, so copies and saved documents can recreate the query.
            return new MonPostgresTimeStampedSqlPrototype(this, settings);
        }

        #region Overrides of MonTimeStampedSql<IMonPostgresTimeSeriesDataSetRuntime,IMonPostgresSubDevice,IMonPostgresChannel,MonPostgresTimeSamplingSetPrototype>

        /// <inheritdoc />
        protected override IMonPostgresTimeSeriesDataSetRuntime GetRuntimeInstanceImpl()
        {
            // The factory builds the runtime against IMonPostgresTimeSeriesDataSetRuntime; that
            // interface must match the first generic argument of the base class or the override
            // will not compile.
            return MonRuntimeFactory.CreateInstance<IMonPostgresTimeSeriesDataSetRuntime, MonPostgresTimeStampedSql>(this);
        }

        #endregion

        #endregion

        #region Overrides of MonTimeStampedSql<MonConnectorAddress>

        /// <inheritdoc />
        public override MonConnectorType ConnectorType => MonConnectorType.Postgres;

        #endregion
    }
}
