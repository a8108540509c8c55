/*
 * Describes an InfluxDB 2.x connector channel. It builds its own prototype, and its runtime object
 * through MonRuntimeFactory. It reports 8086 as its default port and Influx2X as its connector
 * type. It cannot parse an address from text. One constructor creates a fresh channel in a
 * context. The other rebuilds a channel from a stamp and its sub-devices.
 */
using System;
using System.ComponentModel;
using Briretec.Mos.Core;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.SubDevice;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Stores.DataConnectors.Addresses;
using Briretec.Mos.Stores.DataConnectors.Runtime;
using Briretec.Mos.Stores.Metadata;

namespace Briretec.Mos.Stores.DataConnectors
{
    [DisplayName("InfluxDB 2.x Connection")]
    [MonObjectMetadata(typeof(MonConnectorMetadata), "Influx2XChannelProperties", "ChannelPropertiesOrder")]
    public class MonInflux2XChannel
       : MonConnectorChannel<IMonInflux2XChannelPrototype,
           IMonConnectorAddress>,
           IMonInflux2XChannel
    {
        #region Public Properties

        /// <summary>
        /// This is true because GetRuntimeInstanceImpl below does produce a runtime object for this
        /// channel.
        /// </summary>
        public override bool HasRuntimeObject => true;

        #endregion Public Properties

        #region Protected Properties

        protected override int DefaultPort => 8086;

        #endregion Protected Properties

        #region Instance Constructor

        protected MonInflux2XChannel(IMonContext context, MonTextId id, MonInstanceOptions options)
            : base(context, id, options)
        {
        }

        #endregion Instance Constructor

        #region Stamp Constructor

        protected MonInflux2XChannel(MonTextId id, MonObjectStamp stamp, IMonSubDevice[] subDevices)
            : base(id, stamp, subDevices)
        {
        }

        #endregion Stamp Constructor

        #region Public Methods

        /// <summary>
        /// The prototype is built from this channel and the caller's settings. Each call returns a
        /// new prototype object.
        /// </summary>
        public override IMonInflux2XChannelPrototype GetKnownPrototype(MonPrototypeSettings settings)
        {
            return new MonInflux2XChannelPrototype(this, settings);
        }

        #endregion Public Methods

        #region Protected Methods        

        /// <summary>
        /// Any string, empty or not, ends in NotSupportedException. Code that needs address
        /// prototypes for this channel cannot get them by parsing text through this override.
        /// </summary>
        protected override IMonDataAddressPrototype ParseAddressCore(string str, MonPrototypeSettings settings)
        {
            throw new NotSupportedException();
        }

        protected override IMonRuntimeDeviceBase GetRuntimeInstanceImpl()
        {
            // The factory is asked for an IMonInflux2XChannelRuntime keyed to this channel type
            // and is given this instance.
            return MonRuntimeFactory.CreateInstance<IMonInflux2XChannelRuntime, MonInflux2XChannel>(this);
        }

        #endregion Protected Methods

		/// <summary>
		/// This value identifies the channel as an InfluxDB 2.x connector.
		/// </summary>
		public override MonConnectorType ConnectorType => MonConnectorType.Influx2X;
	}
}
