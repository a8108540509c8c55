using System.ComponentModel;
using Briretec.Mos.Core;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.SubDevice;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Stores.Common;
using Briretec.Mos.Stores.DataConnectors.Addresses;
using Briretec.Mos.Stores.DataConnectors.Runtime;
using Briretec.Mos.Stores.Metadata;

namespace Briretec.Mos.Stores.DataConnectors 
{
    /// <summary>
    /// Represents a PostgreSQL Database Connection.
    /// </summary>
    [MonObjectMetadata(typeof(MonConnectorMetadata), propertyName: "PostgresChannelProperties",
        propertyListMetaName: "ChannelPropertiesOrder")]
    [DisplayName("PostgreSQL Connection")]
    public class MonPostgresChannel : MonConnectorChannel<IMonPostgresChannelPrototype,  IMonConnectorAddress>,
         IMonPostgresChannel
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MonPostgresChannel"/> class.
        /// </summary>
        /// <param name="context">The owning context.</param>
        /// <param name="id">The object identifier.</param>
        /// <param name="options">Instance options.</param>
        protected MonPostgresChannel(IMonContext context, MonTextId id, MonInstanceOptions options)
            : base(context, id, options)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MonPostgresChannel"/> class
        /// from a stamp and its sub-devices.
        /// </summary>
        /// <param name="id">The object identifier.</param>
        /// <param name="stamp">The object stamp.</param>
        /// <param name="subDevices">The sub-devices.</param>
        protected MonPostgresChannel(MonTextId id, MonObjectStamp stamp, IMonSubDevice[] subDevices)
            : base(id, stamp, subDevices)
        {
        }

        #endregion

        #region Overrides of MonConnectorChannel<IMonPostgresChannelPrototype,IMonAddress>

        /// <inheritdoc />
        public override bool HasRuntimeObject => true;

        /// <inheritdoc />
        protected override int DefaultPort { get; } = 5432;

        /// <inheritdoc />
        public override IMonPostgresChannelPrototype GetKnownPrototype(MonPrototypeSettings settings)
        {
            // A new prototype is made on each call from this channel and the given settings, and
            // it serves both for copying the channel and for saving it to a document.
            return new MonPostgresChannelPrototype(this, settings);
        }

        /// <inheritdoc />
        protected override IMonDataAddressPrototype ParseAddressCore(string str, MonPrototypeSettings settings)
        {
            // A PostgreSQL connection never parses an address from text; any caller that tries
            // gets NotSupportedException, so addresses must reach this channel another way.
            throw new System.NotSupportedException();
        }

        #region Overrides of MonAbstractDeviceSimple1

        /// <inheritdoc />
        protected override IMonRuntimeDeviceBase GetRuntimeInstanceImpl()
        {
            // The runtime counterpart comes from the factory keyed on IMonPostgresChannelRuntime
            // and this type; HasRuntimeObject returns true so callers know this method yields one.
            return MonRuntimeFactory.CreateInstance<IMonPostgresChannelRuntime, MonPostgresChannel>(this);
        }

        /// <inheritdoc />
        public override MonConnectorType ConnectorType { get { return MonConnectorType.Postgres; } }

        #endregion

        #endregion
    }
}
