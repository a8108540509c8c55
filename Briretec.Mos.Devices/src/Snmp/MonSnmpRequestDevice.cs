/*
 * Describes an SNMP polling device by its host, port, community string, protocol version and retry
 * count, and hands fixed read, write, timeout and write-mode defaults to the capacity-device base
 * class. Address strings are parsed by a single parser held per device. Runtime behaviour comes
 * from an instance that the runtime factory creates from this device. Each setting is a plain
 * field behind a property. Range and blank checks are declared as attributes rather than coded in
 * the setters.
 */
using System;
using System.ComponentModel;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.SubDevice;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.Network;
using Briretec.Mos.Devices.Metadata;
using Briretec.Mos.Core;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.References;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Devices.Snmp.Addresses;


namespace Briretec.Mos.Devices.Snmp
{
	[DisplayName("SNMP")]
	[MonObjectMetadata(typeof(MonDeviceMetadata), "SnmpProperties", "SnmpPropertiesOrder")]
    public sealed class MonSnmpRequestDevice : MonCapacityDevice<IMonDeviceGroup, IMonRuntimeSnmpRequestDevice, MonSnmpRequestDevicePrototype, MonSubDeviceCollection<IMonDeviceBase, IMonSubDevice>, IMonSubDevice, MonSnmpRequestDataAddress>, IMonCommonSnmpRequestDevice, IMonPrimaryDevice
	{
		public const string HOST_PROPERTY_NAME = "Host";
		public const string PORT_PROPERTY_NAME = "Port";
		public const string COMMUNITY_PROPERTY_NAME = "Community";
		public const string SNMP_VERSION_PROPERTY_NAME = "Snmp Version";
		
		/// <summary>
		/// Upper bound for the RequestTimeout validation attribute; the 3000 ms default is well
		/// below it.
		/// </summary>
		public const int MAX_REQUEST_TIMEOUT_MS = 300000; // 5 minutes
		
		public const string DEFAULT_COMMUNITY = "public";
		public const string DEFAULT_HOST = "127.0.0.1";
		/// <summary>
		/// 161 is the standard SNMP agent port.
		/// </summary>
		public const int DEFAULT_PORT = 161;
		
		public const string RETRIES_PROPERTY_NAME = "Retries";
		
		/// <summary>
		/// Lower bound for the Retries validation attribute; MAX_RETRIES_COUNT is the upper bound.
		/// </summary>
		public const int MIN_RETRIES_COUNT = 1;
		
		public const int MAX_RETRIES_COUNT = 10;
		
		/// <summary>
		/// The default of 3 lies between the retry bounds of 1 and 10.
		/// </summary>
		public const ushort DEFAULT_RETRIES_COUNT = 3;
		/// <summary>
		/// Bound for both ItemsPerRequest and ItemsPerWrite validation; at 25 it equals the default
		/// batch size.
		/// </summary>
		public const ushort MAX_ITEMS_PER_REQUEST = 25;
		
		public const ushort DEFAULT_SNMP_ITEMS_PER_REQUEST = 25;
		
		/// <summary>
		/// Reads and writes take their default batch size from the same constant.
		/// </summary>
		protected sealed override int DefaultItemsPerRead => DEFAULT_SNMP_ITEMS_PER_REQUEST;
		
		protected override int DefaultItemsPerWrite => DEFAULT_SNMP_ITEMS_PER_REQUEST;
		
		protected sealed override int DefaultRequestTimeout => 3000;
		
		protected override MonWriteMode DefaultWriteMode => MonWriteMode.UnsolicitedOnly;
		
		[MonAspectSettings(RelatedProperties = new[] { "Host" })]
		private string _host = DEFAULT_HOST;
		
		[MonAspectSettings(RelatedProperties = new[] { "Port" })]
		private int _port = DEFAULT_PORT;
		
		[MonAspectSettings(RelatedProperties = new[] { "Community" })]
		private string _community = DEFAULT_COMMUNITY;
		[MonAspectSettings(RelatedProperties = new[] { "Version" })]
		private MonSnmpVersion _version = MonSnmpVersion.V2;
		[MonAspectSettings(RelatedProperties = new[] { "Retries" })]
		private ushort _retries = DEFAULT_RETRIES_COUNT;

		/// <summary>
		/// One parser per device, reused by every ParseAddressCore call.
		/// </summary>
		private readonly MonSnmpRequestDataAddressParser _parser = new MonSnmpRequestDataAddressParser();
		
		/// <summary>
		/// Both constructors only forward to the base class. This one takes a context, id and
		/// options; the next takes an id, stamp and sub-device array.
		/// </summary>
		protected MonSnmpRequestDevice(IMonContext context, MonTextId id, MonInstanceOptions options)
			: base(context, id, options)
		{
		}
		
		protected MonSnmpRequestDevice(MonTextId id, MonObjectStamp stamp, IMonSubDevice[] subDevices)
			: base(id, stamp, subDevices)
		{
		}
		
		public override MonSnmpRequestDevicePrototype GetKnownPrototype(MonPrototypeSettings settings)
		{
			return new MonSnmpRequestDevicePrototype(this, settings);
		}
		
		protected override IMonDataAddressPrototype ParseAddressCore(string str, MonPrototypeSettings settings)
		{
			// Passes the string and settings to the parser unchanged, so parse failures surface
			// from the parser.
			return _parser.Parse(str, settings);
		}
		
		protected override IMonRuntimeSnmpRequestDevice GetRuntimeInstanceImpl()
		{
			// The factory is keyed by the runtime interface and this concrete device type.
			return MonRuntimeFactory.CreateInstance<IMonRuntimeSnmpRequestDevice, MonSnmpRequestDevice>(this);
		}

		/// <summary>
		/// The empty array offers no sub-device types for this device.
		/// </summary>
		public override Type[] SubDeviceTypes => Array.Empty<Type>();

		/// <summary>
		/// Only callers holding the Update Device permission may change this setting; the same
		/// applies to every setting below that carries the attribute.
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
			// Assigns directly; MonHostValidation on the property, not this setter, checks the
			// value.
			set { _host = value; }
		}
		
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
		
		[MonPermission(MonDevicePermissions.UpdateDevice)]
		[MonCallerAccess(IsAllowed = true)]
		[DisplayName("Request Timeout (ms)")]
		[MonIntLessThanValidation(Second = MAX_REQUEST_TIMEOUT_MS, FieldName = "Request Timeout (ms)")]
		public override int RequestTimeout
		{ 
			get { return base.RequestTimeout; }
			set { base.RequestTimeout = value; } 
		}
		
		[MonPermission(MonDevicePermissions.UpdateDevice)]
		[MonCallerAccess(IsAllowed = true)]
		[MonBlankValidation]
		[DisplayName("Community")]
		[Category("General")]
		[MonSubCategory("Main")]
		public string Community
		{
			get { return _community; }
			set { _community = value; }
		}
		[MonPermission(MonDevicePermissions.UpdateDevice)]
		[MonCallerAccess(IsAllowed = true)]
		[DisplayName("Snmp Version")]
		[Category("General")]
		[MonSubCategory("Main")]
		public MonSnmpVersion Version
		{
			get { return _version; }
			set { _version = value; }
		}
		
		[MonPermission(MonDevicePermissions.UpdateDevice)]
		[MonCallerAccess(IsAllowed = true)]
		[DisplayName("Retries")]
		[MonIntGreaterThanValidation(Second = MIN_RETRIES_COUNT, FieldName = "Retries")]
		[MonIntLessThanValidation(Second = MAX_RETRIES_COUNT, FieldName = "Retries")]
		[Category("General")]
		[MonSubCategory("Timing")]
		public ushort Retries
		{
			get { return _retries; }
			set { _retries = value; }
		}
		
		[MonIntLessThanValidation(Second = MAX_ITEMS_PER_REQUEST, FieldName = "Items per Read")]
		[Category("General")]
		[MonSubCategory("Main")]
		public override int ItemsPerRequest
		{
			get { return base.ItemsPerRequest; }
			set { base.ItemsPerRequest = value; }
		}
		
		[MonIntLessThanValidation(Second = MAX_ITEMS_PER_REQUEST, FieldName = "Items per Write")]
		[Category("General")]
		[MonSubCategory("Main")]
		public override int ItemsPerWrite
		{
			get { return base.ItemsPerWrite; }
			set { base.ItemsPerWrite = value; }
		}
	}
}
