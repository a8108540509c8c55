/*
 * Defines a Modbus device that sits under another Modbus device as a sub-device and adds one
 * setting, an integer Priority. GetKnownPrototype copies Priority into a prototype, and the
 * prototype's Fill writes it onto the new object, so the value is carried over when a copy is
 * made. The runtime counterpart is built by the runtime factory from this object.
 */
using System;
using System.ComponentModel;
using Briretec.Common.Properties;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.SubDevice;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Devices.Metadata;
using Briretec.Mos.Devices.Modbus.Addresses;
using Briretec.Mos.Devices.Modbus.Runtime;

namespace Briretec.Mos.Devices.Modbus.SubDevices
{
	[DisplayName("Modbus Sub Device")]
	[MonObjectMetadata(
		typeof(MonDeviceMetadata),
		"ModbusSubProperties",
		nameof(MonDeviceMetadata.FullModbusPropertiesOrder))]
	public sealed class MonModbusSubDevice :
		MonModbusDevice<
			IMonModbusDevice,
			IMonRuntimeModbusSubDevice,
			MonModbusSubDevicePrototype,
			MonModbusSubDeviceCollection,
			MonModbusSubDevice>,
		IMonSubDevice
	{
		private MonModbusSubDevice(IMonContext context, MonTextId id, MonInstanceOptions options)
			: base(context, id, options)
		{
		}

		private MonModbusSubDevice(MonTextId id, MonObjectStamp stamp, MonModbusSubDevice[] subDevices)
			: base(id, stamp, subDevices)
		{
		}

		/// <summary>
		/// An empty type list means this sub-device declares no kinds of nested sub-devices of its
		/// own.
		/// </summary>
		public override Type[] SubDeviceTypes => Type.EmptyTypes;

		public override MonModbusSubDevicePrototype GetKnownPrototype(MonPrototypeSettings settings)
		{
			// The prototype constructor reads Priority from this instance, so the snapshot holds
			// the value current at this call.
			return new MonModbusSubDevicePrototype(this, settings);
		}

		/// <summary>
		/// Changing Priority requires the Update Device permission.
		/// </summary>
		[MonPermission(MonDevicePermissions.UpdateDevice)]
		[MonCallerAccess(IsAllowed = true)]
		[DisplayName("Priority"), Category("General"), MonSubCategory("Main")]
		public int Priority
		{
			get { return _priority; }
			// Any int is stored without a range check; zero and negative values are kept as given.
			set { _priority = value; }
		}

		/// <summary>
		/// The aspect settings tie this field to the Priority property; nameof keeps the link in
		/// step if the property is renamed.
		/// </summary>
		[MonAspectSettings(RelatedProperties = new[] { nameof(Priority)})]
		private int _priority;

		protected override IMonRuntimeModbusSubDevice GetRuntimeInstanceImpl()
		{
			// The factory is given this object and returns the runtime interface named in the
			// first type argument.
			return MonRuntimeFactory.CreateInstance<IMonRuntimeModbusSubDevice, MonModbusSubDevice>(this);
		}

		private static readonly MonModbusDataAddressParser _parser = new MonModbusDataAddressParser();
	}
}
