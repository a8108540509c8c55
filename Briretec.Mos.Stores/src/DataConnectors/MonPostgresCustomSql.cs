/*
 * Adapts the generic custom SQL requester to PostgreSQL by supplying Postgres-specific defaults: a
 * "sample_timestamp" timestamp column with no timestamp options, the "public" schema and the
 * Postgres connector type. The base class calls these members. Its runtime instance comes from the
 * runtime factory, and its prototype is built from this object.
 */
using System.ComponentModel;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.SubDevice;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.References;
using Briretec.Mos.Stores.DataConnectors.Addresses;
using Briretec.Mos.Stores.DataConnectors.Runtime;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Stores.Metadata;

#region Metadata

namespace Briretec.Mos.Stores.DataConnectors
{
    [DisplayName("PostgreSQL Query (custom)"), MonObjectMetadata(typeof(MonConnectorMetadata), "PostgresProperties", "ImplRequestPropertiesOrder")]

    #endregion
    public class MonPostgresCustomSql : MonCustomSqlRequester<IMonPostgresCustomSqlRuntime, IMonPostgresChannel, MonPostgresCustomSqlPrototype, IMonConnectorAddress>, IMonPostgresCustomSql
    {
        /// <summary>
        /// Passes the context, id and options to the base unchanged.
        /// </summary>
        protected MonPostgresCustomSql(IMonContext context, MonTextId id, MonInstanceOptions options) : base(context, id, options)
        {
        }

        /// <summary>
        /// Passes the id, stamp and sub-device array to the base unchanged.
        /// </summary>
        protected MonPostgresCustomSql(MonTextId id, MonObjectStamp stamp, IMonSubDevice[] subDevices) : base(id, stamp, subDevices)
        {
        }

        protected override string DefaultTimestampName => "sample_timestamp";
        protected override MonTimestampOptions DefaultTimestampOptions => MonTimestampOptions.None;

        protected override IMonPostgresCustomSqlRuntime GetRuntimeInstanceImpl()
        {
            // The factory is keyed on both the runtime interface and this concrete type, and
            // receives this instance.
            return MonRuntimeFactory.CreateInstance<IMonPostgresCustomSqlRuntime, MonPostgresCustomSql>(this);
        }

        public override MonPostgresCustomSqlPrototype GetKnownPrototype(MonPrototypeSettings settings)
        {
            // Each call builds a new prototype from this object and the given settings.
            return new MonPostgresCustomSqlPrototype(this, settings);
        }

        public override MonConnectorType ConnectorType => MonConnectorType.Postgres;

        protected override string DefaultSchemaName => "public";
    }
}
