/*
 * Describes an SNMP trap device by its host, port and community, each held in a field that an
 * aspect setting ties to its property name. Address strings go to one parser owned by the device.
 * Prototypes and runtime instances are built from the device itself, and no sub-device types are
 * offered.
 */
using System;
using System.ComponentModel;

using Briretec.Common;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.SubDevice;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Devices.Snmp.Addresses;

using Newtonsoft.Json;

namespace Briretec.Mos.Devices.Snmp
{
	/// <summary>
	/// Device type for receiving SNMP traps; it has no sub-device types, and each data
	/// address is parsed by its own trap address parser.
	/// </summary>
	[DisplayName("SNMP Trap")]
	public sealed class MonSnmpTrapDevice : MonDeviceBase<IMonDeviceGroup, IMonRuntimeSnmpTrapDevice, MonSnmpTrapDevicePrototype, MonSubDeviceCollection<IMonDeviceBase, IMonSubDevice>, IMonSubDevice, MonSnmpTrapDataAddress>, IMonCommonSnmpTrapDevice, IMonPrimaryDevice
	{
		#region Constants

		/// <summary>
		/// These names equal the property names below, and the field aspect settings use them to
		/// link each field to its property.
		/// </summary>
		public const string HOST_PROPERTY_NAME = "Host";

		public const string PORT_PROPERTY_NAME = "Port";

		public const string COMMUNITY_PROPERTY_NAME = "Community";

		#endregion

		#region Fields

		[MonAspectSettings(RelatedProperties = new[] { PORT_PROPERTY_NAME })]
		private int _port = DEFAULT_PORT;

		[MonAspectSettings(RelatedProperties = new[] { HOST_PROPERTY_NAME })]
		private string _host = DEFAULT_HOST;


		[MonAspectSettings(RelatedProperties = new[] { COMMUNITY_PROPERTY_NAME })]
		private string _community = DEFAULT_COMMUNITY;

		/// <summary>
		/// One parser instance serves every ParseAddressCore call on this device.
		/// </summary>
		private readonly MonSnmpTrapDataAddressParser _parser = new MonSnmpTrapDataAddressParser();

		#endregion

		#region Constructors

		internal MonSnmpTrapDevice(IMonContext context, MonTextId id, MonInstanceOptions options)
			: base(context, id, options)
		{
		}


		/// <summary>
		/// Json.NET uses this private constructor when deserializing, passing the stored id, stamp
		/// and sub-devices to the base.
		/// </summary>
		[JsonConstructor]
		private MonSnmpTrapDevice(MonTextId id, MonObjectStamp stamp, IMonSubDevice[] subDevices)
			: base(id, stamp, subDevices)
		{
		}

		#endregion
		#region Properties

		protected sealed override int DefaultRequestTimeout
		{
			// Returns a fixed 3000 as the default request timeout.
			get { return 3000; }
		}

		/// <summary>
		/// Traps arrive unasked, as with the request device.
		/// </summary>
		protected override MonWriteMode DefaultWriteMode => MonWriteMode.UnsolicitedOnly;

		#endregion

		#region Methods

		public override MonSnmpTrapDevicePrototype GetKnownPrototype(MonPrototypeSettings settings)
		{
			return new MonSnmpTrapDevicePrototype(this, settings);
		}

		[MonCallerAccess]
		protected override IMonDataAddressPrototype ParseAddressCore(string str, MonPrototypeSettings settings)
		{
			// Returns whatever the parser produces for the string and settings; nothing here
			// catches its exceptions.
			return _parser.Parse(str, settings);
		}

		protected override IMonRuntimeSnmpTrapDevice GetRuntimeInstanceImpl()
		{
			// The factory is keyed on both the runtime interface and this device type.
			return MonRuntimeFactory.CreateInstance<IMonRuntimeSnmpTrapDevice, MonSnmpTrapDevice>(this);
		}

		#endregion
		#region Properties

		public override Type[] SubDeviceTypes
		{
			// Returns a new empty array on each call, so the device lists no sub-device types.
			get { return new Type[0]; }
		}

		[DisplayName("Host")]
		[MonPermission(MonDevicePermissions.UpdateDevice)]
		[MonCallerAccess]
		public string Host
		{
			get { return _host; }
			// Setters store values as given; no null, range or format check happens here.
			set { _host = value; }
		}

		[DisplayName("Port")]
		[MonPermission(MonDevicePermissions.UpdateDevice)]
		[MonCallerAccess]
		public int Port
		{
			get { return _port; }
			set { _port = value; }
		}

		[DisplayName("Community")]
		[MonPermission(MonDevicePermissions.UpdateDevice)]
		[MonCallerAccess]
		public string Community
		{
			get { return _community; }
			set { _community = value; }
		}

		#endregion
		#region Constants

		/// <summary>
		/// Field initializers use these defaults; 162 is the standard SNMP trap port.
		/// </summary>
		public const int DEFAULT_PORT = 162;

		public const string DEFAULT_HOST = "127.0.0.1";

		public const string DEFAULT_COMMUNITY = "public";

		#endregion
	}
}
