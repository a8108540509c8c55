/*
 * Holds the settings of a Modbus TCP primary device: host, port, transport, socket-closing flag,
 * connection timeout, idle interval and transaction threshold. Each setting sits in a private
 * field behind a public property whose attributes declare the permission needed to change it, its
 * display name, its category and, for some, its validation range. The device builds its prototype
 * and its runtime instance from itself, and it offers a single child device type.
 */
using System;
using System.ComponentModel;

using Briretec.Mos.Devices;
using Briretec.Mos.Devices.Modbus;
using Briretec.Mos.Devices.Modbus.Validation;

using Newtonsoft.Json;


using Briretec.Mos.Core;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Network;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Runtime;

using Briretec.Mos.Devices.Metadata;
using Briretec.Mos.Devices.Modbus.Runtime;
using Briretec.Mos.Devices.Modbus.SubDevices;

namespace Briretec.Mos.Devices.Modbus
{
	[System.ComponentModel.DisplayName("Modbus TCP")]
	[MonObjectMetadata(typeof(MonDeviceMetadata), "ModbusTcpProperties", "FullModbusPropertiesOrder")]
	public sealed class MonModbusTcpDevice
		: MonPrimaryModbusDevice<IMonRuntimeModbusTcpDevice, MonModbusTcpDevicePrototype>,
			IMonModbusTcpDevice
	{
		#region Datamembers
		public const string CONNECTION_TIMEOUT_FIELD_NAME = "Connection Timeout (ms)";
		public const string CONNECTION_TIMEOUT_ALIAS = "CT_TI";
		
		/// <summary>
		/// Connection timeout limits in milliseconds. The validation attributes on
		/// ConnectionTimeout use the minimum and maximum, and the field initializer uses the
		/// default.
		/// </summary>
		public const int MIN_CONNECTION_TIMEOUT = 1000;
		public const int MAX_CONNECTION_TIMEOUT = 20000;
		public const int DEFAULT_CONNECTION_TIMEOUT = 3000;

        /// <summary>
        /// Each backing field names its property in MonAspectSettings. 502 is the standard Modbus
        /// TCP port, and the host starts as the IPv4 loopback address.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[] { nameof(Port) })]
        private Int32 _port = 502;

        [MonAspectSettings(RelatedProperties = new[] { nameof(Host) })]
        private String _host = "127.0.0.1";

        [MonAspectSettings(RelatedProperties = new[] { nameof(CloseTcpSocket) })]
        private Boolean _closeTcpSocket = true;

        [MonAspectSettings(RelatedProperties = new[] { nameof(Transport) })]
        private MonNetworkTransportType _transport;

        [MonAspectSettings(RelatedProperties = new[] { nameof(ConnectionTimeout) })]
        private Int32 _connectionTimeout = DEFAULT_CONNECTION_TIMEOUT;

        [MonAspectSettings(RelatedProperties = new[] { nameof(MaxConnectionIdleInterval) })]
        private Int64 _maxConnectionIdleInterval = DEFAULT_MAX_CONNECTION_IDLE_INTERVAL;

        [MonAspectSettings(RelatedProperties = new[] { nameof(TransactionThreshold) })]
        private Int32 _transactionThreshold = DEFAULT_TRANSACTION_THRESHOLD;
        #endregion

        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [DisplayName("Port")]
        [Category("General")]
        [MonSubCategory("Main")]
        public Int32 Port
        {
            get { return _port; }
            // Setters store any value without checks. The allowed ranges are declared only by the
            // validation attributes on each property.
            set { _port = value; }
        }

        [MonCallerAccess(IsAllowed = true)]
        [MonHostValidation]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [DisplayName("Host")]
        [Category("General")]
        [MonSubCategory("Main")]
        public String Host
        {
            get { return _host; }
            set { _host = value; }
        }

        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [DisplayName("Close TCP Socket after Timeout")]
        [Category("General")]
        [MonSubCategory("Main")]
        public Boolean CloseTcpSocket
        {
            get { return _closeTcpSocket; }
            set { _closeTcpSocket = value; }
        }
        
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [DisplayName("Transport")]
        [MonModbusTcpTransportValidation(FieldName = "Transport")]
        [Category("General")]
        [MonSubCategory("Main")]
		public MonNetworkTransportType Transport
        {
            get { return _transport; }
            set { _transport = value; }
        }

        /// <summary>
        /// Newtonsoft.Json writes and reads this property under the short key CT_TI instead of the
        /// property name.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(CONNECTION_TIMEOUT_ALIAS)]
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [DisplayName("Connection Timeout (ms)")]
		[MonIntGreaterThanValidation(Second = MIN_CONNECTION_TIMEOUT, FieldName = CONNECTION_TIMEOUT_FIELD_NAME)]
		[MonIntLessThanValidation(Second = MAX_CONNECTION_TIMEOUT, FieldName = CONNECTION_TIMEOUT_FIELD_NAME)]
        [Category("General")]
        [MonSubCategory("Timing")]
        public Int32 ConnectionTimeout
        {
            get { return _connectionTimeout; }
            set { _connectionTimeout = value; }
        }

        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [DisplayName("Max. Connection Idle (s)")]
		[MonIntGreaterThanValidation(Second = 60L, FieldName = MAX_CONNECTION_IDLE_INTERVAL_DISPLAY_NAME)]
		[MonIntLessThanValidation(Second = 86400L, FieldName = MAX_CONNECTION_IDLE_INTERVAL_DISPLAY_NAME)]
        [Category("General")]
        [MonSubCategory("Timing")]
        public Int64 MaxConnectionIdleInterval
        {
            get { return _maxConnectionIdleInterval; }
            set { _maxConnectionIdleInterval = value; }
        }

        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [DisplayName("Transaction Threshold")]
		[MonIntGreaterThanValidation(Second = MIN_TRANSACTION_THRESHOLD, FieldName = TRANSACTION_THRESHOLD_DISPLAY_NAME)]
		[MonIntLessThanValidation(Second = MAX_TRANSACTION_THRESHOLD, FieldName = TRANSACTION_THRESHOLD_DISPLAY_NAME)]
        [Category("General")]
        [MonSubCategory("Main")]
        public Int32 TransactionThreshold
        {
            get { return _transactionThreshold; }
            set { _transactionThreshold = value; }
        }

        public override MonModbusTcpDevicePrototype GetKnownPrototype(MonPrototypeSettings settings)
        {
            // Each call returns a new prototype built from the current device and the given
            // settings.
            return new MonModbusTcpDevicePrototype(this, settings);
        }

        protected override IMonRuntimeModbusTcpDevice GetRuntimeInstanceImpl()
        {
            // The first generic argument picks the runtime interface and the second the
            // configuration type. This device is passed in as the source of the runtime instance.
            return MonRuntimeFactory.CreateInstance<IMonRuntimeModbusTcpDevice, MonModbusTcpDevice>(this);
        }

        #region Children
        /// <summary>
        /// A new one-element array is returned on each read, so callers cannot change the list of
        /// allowed child types, which holds only MonModbusSubDevice.
        /// </summary>
        public override Type[] SubDeviceTypes
        {
            get
            {
                return new[]
                {
                    typeof(MonModbusSubDevice)
                };
            }
        }
        #endregion

        #region Other properties

		/// <summary>
		/// Display names are kept as constants so that validation attributes can pass them as
		/// FieldName, since attribute arguments must be constant.
		/// </summary>
		public const string TRANSPORT_DISPLAY_NAME = "Transport";

		public const string MAX_CONNECTION_IDLE_INTERVAL_DISPLAY_NAME = "Max. Connection Idle (s)";

		public const Int64 MIN_MAX_CONNECTION_IDLE_INTERVAL = 60L;
		/// <summary>
		/// 86400 seconds is 24 hours, the upper bound on MaxConnectionIdleInterval. The default of
		/// 7200 lies between 60 and this value.
		/// </summary>
		public const Int64 MAX_MAX_CONNECTION_IDLE_INTERVAL = 86400L;
		public const Int64 DEFAULT_MAX_CONNECTION_IDLE_INTERVAL = 7200L; //2hrs


		public const UInt32 MIN_TRANSACTION_THRESHOLD = 0;
		public const UInt32 MAX_TRANSACTION_THRESHOLD = 100;
		public const Int32 DEFAULT_TRANSACTION_THRESHOLD = 4;

		public const string TRANSACTION_THRESHOLD_DISPLAY_NAME = "Transaction Threshold";

		/// <summary>
		/// The names of the TCP settings, as the keys of the metadata tables in MonDeviceMetadata.
		/// </summary>
		public const string PropHost = nameof(Host);
		/// <summary>
		/// nameof ties each key to its property, so renaming a property renames the key at compile
		/// time.
		/// </summary>
		public const string PropPort = nameof(Port);
		public const string PropTransport = nameof(Transport);
		public const string PropCloseTcpSocket = nameof(CloseTcpSocket);
		public const string PropTransactionThreshold = nameof(TransactionThreshold);
        #endregion
        #region Initialization
        /// <summary>
        /// Constructor for an instance created within a context. It only forwards its arguments to
        /// the base class.
        /// </summary>
        protected MonModbusTcpDevice(IMonContext context, MonTextId id, MonInstanceOptions options) :
			base(context, id, options) { }
        /// <summary>
        /// Constructor that takes an id, an object stamp, an array of Modbus sub-devices and an
        /// operation mode, and forwards them unchanged to the base class.
        /// </summary>
        protected MonModbusTcpDevice(
			MonTextId id, MonObjectStamp stamp, MonModbusSubDevice[] subDevices, MonModbusOperationMode operationMode) :
				base(id, stamp, subDevices, operationMode) { }
        #endregion       
    }
}
