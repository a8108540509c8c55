/*
 * Models a Siemens S7 device reached over Ethernet as a configurable object whose connection
 * settings (host, port, rack, slot, timeouts, PDU size, connection type and code page) live in
 * private fields with defaults. Each setting is exposed through a property whose attributes
 * declare permissions, UI grouping and value bounds; the setters themselves store values without
 * checks. Address strings are turned into prototypes by a per-device parser, and runtime and
 * prototype objects are built from this instance on request.
 */
using System;
using System.ComponentModel;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.SubDevice;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Devices.Metadata;
using Briretec.Mos.Core.Network;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Devices.S7.Addresses;

using SYS = System;

namespace Briretec.Mos.Devices.S7
{	
	#region  T_SystemRuntimePartialTemplate 
	
	/// <summary>
	/// Represents a Siemens S7 device which communicates over Ethernet.
	/// </summary>
	
	[Briretec.Mos.Core.Metadata.MonObjectMetadata(typeof(Briretec.Mos.Devices.Metadata.MonDeviceMetadata), "SiemensProperties", "SiemensPropertiesOrder")]
	[DisplayName("Siemens Ethernet")]
	public sealed class MonS7EthernetDevice : MonDeviceBase<IMonDeviceGroup, IMonS7EthernetRuntimeDevice, MonS7EthernetDevicePrototype, MonSubDeviceCollection<IMonDeviceBase, IMonSubDevice>, IMonSubDevice, MonS7DataAddress>, IMonS7PrimaryDevice
	{
		/// <summary>
		/// Initial value of the code page field, so a new device carries it until CodePage is set.
		/// </summary>
		public const int DEFAULT_CODE_PAGE = 20127;

		/// <summary>
		/// Shared by the CodePage property's DisplayName attribute, so the label shown and any
		/// lookup by this name stay in sync.
		/// </summary>
		public const string CODE_PAGE_DISPLAY_NAME = "Code page";

		#region Constructors
		protected MonS7EthernetDevice(IMonContext context, MonTextId id, MonInstanceOptions options)
			: base(context, id, options)
		{
		}
		protected MonS7EthernetDevice(MonTextId id, MonObjectStamp stamp, params IMonSubDevice[] subDevices)
			: base(id, stamp, subDevices)
		{
		}
		

		#endregion
		
		#region Methods
		/// <summary>
		/// Hands this configuration object to the runtime factory, which builds the runtime device
		/// for it.
		/// </summary>
		protected override IMonS7EthernetRuntimeDevice GetRuntimeInstanceImpl()
		{
			return MonRuntimeFactory.CreateInstance<IMonS7EthernetRuntimeDevice, MonS7EthernetDevice>(this);
		}
		/// <summary>
		/// Builds a new prototype from the current settings on every call; nothing is cached.
		/// </summary>
		public override MonS7EthernetDevicePrototype GetKnownPrototype(MonPrototypeSettings settings)
		{
			return new MonS7EthernetDevicePrototype(this, settings);
		}

		#endregion

		
		/// <summary>
		/// Devices of this type default to confirmed writes unless the base class is told
		/// otherwise.
		/// </summary>
		protected override MonWriteMode DefaultWriteMode 
		{
			get { return MonWriteMode.Confirm; }
		}
		
		
		
		/// <summary>
		/// Delegates all address parsing to this device's own parser instance, passing the
		/// prototype settings through unchanged.
		/// </summary>
		protected override Briretec.Mos.Core.DataAddress.IMonDataAddressPrototype ParseAddressCore(string str, Briretec.Mos.Core.ObjectModel.MonPrototypeSettings settings)
		{
			return _parser.Parse(str, settings);
		}

		

		/// <summary>
		/// As a field initializer, this runs before either constructor calls the base constructor,
		/// so the parser is already set if the base calls ParseAddressCore during construction.
		/// </summary>
		private readonly MonS7DataAddressParser _parser = new MonS7DataAddressParser();

		#region Properties

		/// <summary>
		/// Gets the array of the sub device types whose instances may be contained within this object.
		/// </summary>
		public override Type[] SubDeviceTypes
		{
			// Returns a new empty array on each call, so no sub device type is offered for this
			// device.
			get { return new Type[0]; }
		}

		#endregion


		#region Properties

		/// <summary>
		/// Host format is checked only through the MonHostValidation attribute; the setter accepts
		/// any string, including null.
		/// </summary>
		[MonPermission(MonDevicePermissions.UpdateDevice)]
		[MonCallerAccess(IsAllowed = true)]
		[MonHostValidation]
		[DisplayName("Host")]
		[Category("General")]
		[MonSubCategory("Main")]
		public string Host
		{
			get { return _host; }
			set { _host = value; }
		}

		public const string HOST_PROPERTY_NAME = "Host";
		

		
		/// <summary>
		/// Ties the backing field to the Host property through the same name constant used
		/// elsewhere.
		/// </summary>
		[MonAspectSettings(RelatedProperties = new[] { HOST_PROPERTY_NAME })]
		string _host = "127.0.0.1";

		#endregion

		#region Properties

		/// <summary>
		/// Bounds of 1000 and 20000 ms are declared through attributes keyed by the display name
		/// constant; a direct set of, say, 50 is stored as is.
		/// </summary>
		[MonPermission(MonDevicePermissions.UpdateDevice)]
		[MonCallerAccess(IsAllowed = true)]
		[DisplayName("Connection Timeout (ms)")]
		[MonIntGreaterThanValidation(Second = 1000, FieldName = CONNECTION_TIMEOUT_PROPERTY_NAME)]
		[MonIntLessThanValidation(Second = 20000, FieldName = CONNECTION_TIMEOUT_PROPERTY_NAME)]
		[Category("General")]		
		[MonSubCategory("Timing")]
		public int ConnectionTimeout
		{
			get { return _connectionTimeout; }
			set { _connectionTimeout = value; }
		}

		public const string CONNECTION_TIMEOUT_PROPERTY_NAME = "Connection Timeout (ms)";

		/// <summary>
		/// Initial value of the port field.
		/// </summary>
		public const int DEFAULT_PORT = 102;
		/// <summary>
		/// Initial connection timeout in milliseconds, inside the 1000 to 20000 range declared on
		/// ConnectionTimeout.
		/// </summary>
		public const int DEFAULT_TIMEOUT = 2000;

		public const int MIN_CONNECTION_TIMEOUT = 1000;

		public const int MAX_CONNECTION_TIMEOUT = 20000;

		


		[MonAspectSettings(RelatedProperties = new[] { "ConnectionTimeout" })]
		private int _connectionTimeout = DEFAULT_TIMEOUT;

		#endregion

		#region Properties

		public const int MIN_REQUEST_TIMEOUT = 10;

		public const int MAX_REQUEST_TIMEOUT = 60000;


		/// <summary>
		/// Request timeout used by the base class when none has been set, 3000 ms.
		/// </summary>
		protected override sealed int DefaultRequestTimeout
		{
			get { return 3000; }
		}

		/// <summary>
		/// Adds permission and upper-bound attributes only; the value is stored and read by the
		/// base class.
		/// </summary>
		[MonPermission(MonDevicePermissions.UpdateDevice)]
		[MonCallerAccess(IsAllowed = true)]
		[MonIntLessThanValidation(Second = MAX_REQUEST_TIMEOUT, FieldName = "Request Timeout (ms)")]
		public override int RequestTimeout
		{
			get
			{
				return base.RequestTimeout;
			}
			set
			{
				base.RequestTimeout = value;
			}
		}

		#endregion


		#region Properties

		[MonPermission(MonDevicePermissions.UpdateDevice)]
		[MonCallerAccess(IsAllowed = true)]
		[DisplayName("Port")]
		[Category("General")]		
		[MonSubCategory("Main")]
		public int Port
		{
			get { return _port; }
			set { _port = value; }
		}

		public const string PLC_PORT_PROPERTY_NAME = "Port";

		[MonAspectSettings(RelatedProperties = new[] { PLC_PORT_PROPERTY_NAME })]
		private int _port = DEFAULT_PORT;

		#endregion

		#region Properties

		[MonPermission(MonDevicePermissions.UpdateDevice)]
		[MonCallerAccess(IsAllowed = true)]
		[DisplayName("Connection Type")]
		[Category("General")]		
		[MonSubCategory("Main")]
		public MonS7ConnectionType ConnectionType
		{
			get { return _connectionType; }
			set { _connectionType = value; }
		}

		public const string CONNECTIONTYPE_PROPERTY_NAME = "Connection Type";

		[MonAspectSettings(RelatedProperties = new[] { "ConnectionType" })]
		MonS7ConnectionType _connectionType = MonS7ConnectionType.PC;
		#endregion

		#region Properties

		/// <summary>
		/// Maximum PDU size, starting at Pdu240 and stored without checks.
		/// </summary>
		[MonPermission(MonDevicePermissions.UpdateDevice)]
		[MonCallerAccess(IsAllowed = true)]
		[DisplayName("Max. PDU Size")]
		[Category("General")]		
		[MonSubCategory("Main")]
		public MonS7PduSizes MaxPduSize
		{
			get { return _maxPduSize; }
			set { _maxPduSize = value; }
		}

		public const string PLCTYPE_PROPERTY_NAME = "Max. PDU Size";

		[MonAspectSettings(RelatedProperties = new[] { "MaxPduSize" })]
		MonS7PduSizes _maxPduSize = MonS7PduSizes.Pdu240;
		#endregion

		#region Properties

		/// <summary>
		/// Slot is bounded 0 to 31; the lower bound is declared with Strict set to false, while the
		/// upper bound keeps the attribute's default.
		/// </summary>
		[MonPermission(MonDevicePermissions.UpdateDevice)]
		[MonCallerAccess(IsAllowed = true)]
		[DisplayName("Slot")]
		[Category("General")]
		[MonSubCategory("Main")]
		[MonIntGreaterThanValidation(FieldName = SLOT_PROPERTY_NAME, Second = S7300_MIN_SLOT, Strict = false)]
		[MonIntLessThanValidation(FieldName = SLOT_PROPERTY_NAME, Second = S7300_MAX_SLOT)]
		public int Slot
		{
			get { return _slot; }
			set { _slot = value; }
		}

		

		/// <summary>
		/// Rack limits, 0 to 7 with default 0, used by the validation attributes on Rack.
		/// </summary>
		public const int S7300_DEFAULT_RACK = 0;
		public const int S7300_MIN_RACK = 0;
		public const int S7300_MAX_RACK = 7;

		public const int S7300_DEFAULT_SLOT = 0;
		public const int S7300_MIN_SLOT = 0;
		public const int S7300_MAX_SLOT = 31;

		public const string SLOT_PROPERTY_NAME = "Slot";

		[MonAspectSettings(RelatedProperties = new[] { SLOT_PROPERTY_NAME })]
		private int _slot = S7300_DEFAULT_SLOT;
		#endregion

		#region Properties

		[MonPermission(MonDevicePermissions.UpdateDevice)]
		[MonCallerAccess(IsAllowed = true)]
		[MonIntGreaterThanValidation(FieldName = RACK_PROPERTY_NAME, Second = S7300_MIN_RACK, Strict = false)]
		[MonIntLessThanValidation(FieldName = RACK_PROPERTY_NAME, Second = S7300_MAX_RACK)]
		[DisplayName("Rack")]
		[Category("General")]
		[MonSubCategory("Main")]
		public int Rack
		{
			get { return _rack; }
			set { _rack = value; }
		}

		public const string RACK_PROPERTY_NAME = "Rack";
		
		[MonAspectSettings(RelatedProperties = new[] { RACK_PROPERTY_NAME })]
		private int _rack = S7300_DEFAULT_RACK;
		#endregion

		#region Properties

		/// <summary>
		/// Unlike the other settings, CodePage carries no validation, category or sub-category
		/// attributes, so any integer is kept.
		/// </summary>
		[MonPermission(MonDevicePermissions.UpdateDevice)]
		[MonCallerAccess(IsAllowed = true)]
		[DisplayName(CODE_PAGE_DISPLAY_NAME)]
		public int CodePage
		{
			get { return _codePage; }
			set { _codePage = value; }
		}

		[MonAspectSettings(RelatedProperties = new[] { "CodePage" })]
		private int _codePage = DEFAULT_CODE_PAGE;
		
		
		#endregion

	}

	#endregion

}
