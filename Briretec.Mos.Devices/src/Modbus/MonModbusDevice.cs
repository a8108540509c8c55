/*
 * Holds a Modbus device's settings as editable properties: block sizes for coils and registers,
 * the slave ID, encoding flags and write-function switches. None of these properties has a backing
 * field. Each getter and setter forwards to a paired Get/Set method, so values live wherever those
 * methods keep them. Every property carries the UpdateDevice permission and caller-access
 * attributes. Display-name and category attributes group the properties under Blocks, General or
 * Data. The block sizes also carry bound validation attributes whose FieldName matches their
 * display name.
 */
namespace Briretec.Mos.Devices.Modbus
{
	#region

	using System;
	using System.ComponentModel;
	using Briretec.Mos.Core;
	using Briretec.Mos.Core.Devices;
	using Briretec.Mos.Core.Devices.Runtime;
	using Briretec.Mos.Core.Devices.SubDevice;
	using Briretec.Mos.Core.Infrastructure;
	using Briretec.Mos.Core.Metadata;
	using Briretec.Mos.Core.ObjectModel;
	using Briretec.Mos.Core.Permissions;
	using Briretec.Mos.Core.Transactions;
	using Briretec.Mos.Core.Validation;
	using Briretec.Mos.Devices.Modbus.Addresses;
	using Briretec.Mos.Devices.Modbus.Validation;

	#endregion

	public abstract partial class MonModbusDevice<TParent, TRTObject, TPrototype, TSubDeviceCollection, TSubDevice> : MonDeviceBase<TParent, TRTObject, TPrototype, TSubDeviceCollection, TSubDevice, MonModbusDataAddress>, IMonModbusDeviceInternal, IMonCommonModbusDevice
		where TParent : IMonTrackingObject, IMonContextDependent
		where TRTObject : IMonRuntimeDeviceBase
		where TPrototype : IMonDevicePrototype
		where TSubDeviceCollection : MonOrderedObjectContainer<MonTextId, IMonSubDevice, IMonDeviceBase>
		where TSubDevice : IMonSubDevice
	{
		#region Public Properties

		/// <summary>
		/// Being a uint, this size can never be negative. The two validation attributes supply the
		/// lower and upper bounds.
		/// </summary>
		[MonPermission(MonDevicePermissions.UpdateDevice)]
		[MonIntGreaterThanValidation(Second = 1, FieldName = "Input Coils Block Size")]
		[MonIntLessThanValidation(Second = 2000, FieldName = "Input Coils Block Size")]
		[MonCallerAccess(IsAllowed = true)]
		[DisplayName("Input Coils Block Size")]
		[Category("Blocks")]
		public uint InputCoilsBlockSize { get => GetInputCoilsCount(); set => SetInputCoilsCount(value); }

		/// <summary>
		/// Takes bounds of 4 and 120, plus a Modbus coils-block validation with Multiplicity 4.
		/// Holding registers use the same three attributes.
		/// </summary>
		[MonPermission(MonDevicePermissions.UpdateDevice)]
		[MonIntGreaterThanValidation(Second = 4, FieldName = "Internal Registers Block Size")]
		[MonModbusCoilsBlockValidation(Multiplicity = 4, FieldName = "Internal Registers Block Size")]
		[MonIntLessThanValidation(Second = 120, FieldName = "Internal Registers Block Size")]
		[MonCallerAccess(IsAllowed = true)]
		[DisplayName("Internal Registers Block Size")]
		[Category("Blocks")]
		public uint InternalRegistersBlockSize { get => GetInternalRegistersCount(); set => SetInternalRegistersCount(value); }

		/// <summary>
		/// Shares the internal registers' bounds and multiplicity attribute; only the position of
		/// the multiplicity attribute in the list differs.
		/// </summary>
		[MonPermission(MonDevicePermissions.UpdateDevice)]
		[MonIntGreaterThanValidation(Second = 4, FieldName = "Holding Registers Block Size")]
		[MonIntLessThanValidation(Second = 120, FieldName = "Holding Registers Block Size")]
		[MonCallerAccess(IsAllowed = true)]
		[DisplayName("Holding Registers Block Size")]
		[Category("Blocks")]
		[MonModbusCoilsBlockValidation(Multiplicity = 4, FieldName = "Holding Registers Block Size")]
		public uint HoldingRegistersBlockSize { get => GetHoldingRegistersCount(); set => SetHoldingRegistersCount(value); }

		/// <summary>
		/// No validation attribute applies here, so the byte type alone limits the slave ID to 0
		/// through 255.
		/// </summary>
		[MonPermission(MonDevicePermissions.UpdateDevice)]
		[MonCallerAccess(IsAllowed = true)]
		[DisplayName("Slave ID")]
		[Category("General")]
		[MonSubCategory("Main")]
		public byte SlaveId { get => GetSlaveId(); set => SetSlaveId(value); }

		/// <summary>
		/// The property name says swap, but the display name and the accessor pair both say
		/// reverse. Search for ReverseBytesInString when tracing where the flag is kept.
		/// </summary>
		[MonPermission(MonDevicePermissions.UpdateDevice)]
		[MonCallerAccess(IsAllowed = true)]
		[DisplayName("Reverse Bytes in String")]
		[Category("Data")]
		[MonSubCategory("Encoding")]
		public bool SwapBytesInString { get => GetReverseBytesInString(); set => SetReverseBytesInString(value); }

		/// <summary>
		/// Like the other encoding flags, this carries no validation, so any bool value is accepted
		/// as set.
		/// </summary>
		[MonPermission(MonDevicePermissions.UpdateDevice)]
		[MonCallerAccess(IsAllowed = true)]
		[DisplayName("Reverse Bit Ordering")]
		[Category("Data")]
		[MonSubCategory("Encoding")]
		public bool ReverseBitOrdering { get => GetReverseBitOrdering(); set => SetReverseBitOrdering(value); }

		/// <summary>
		/// The accessors use the longer name FirstDwordLowIn64BitDataTypes, which differs from this
		/// property's name.
		/// </summary>
		[MonPermission(MonDevicePermissions.UpdateDevice)]
		[MonCallerAccess(IsAllowed = true)]
		[DisplayName("First DWord Low in 64 Bit Value")]
		[Category("Data")]
		[MonSubCategory("Encoding")]
		public bool FirstDwordLowIn64Bit { get => GetFirstDwordLowIn64BitDataTypes(); set => SetFirstDwordLowIn64BitDataTypes(value); }

		/// <summary>
		/// The output coils block uses the same 1 to 2000 bounds as the input coils block.
		/// </summary>
		[MonPermission(MonDevicePermissions.UpdateDevice)]
		[MonIntGreaterThanValidation(Second = 1, FieldName = "Output Coils Block Size")]
		[MonIntLessThanValidation(Second = 2000, FieldName = "Output Coils Block Size")]
		[MonCallerAccess(IsAllowed = true)]
		[DisplayName("Output Coils Block Size")]
		[Category("Blocks")]
		public uint OutputCoilsBlockSize { get => GetOutputCoilsCount(); set => SetOutputCoilsCount(value); }

		/// <summary>
		/// Reads and writes through the Function06Enabled accessor pair, whose names carry no
		/// mention of registers.
		/// </summary>
		[MonPermission(MonDevicePermissions.UpdateDevice)]
		[MonCallerAccess(IsAllowed = true)]
		[DisplayName("Use Function 06 for Single Register Writes")]
		[Category("Data")]
		[MonSubCategory("Function")]
		public bool UseFunction06ForSingleRegisterWrites { get => GetFunction06Enabled(); set => SetFunction06Enabled(value); }

		/// <summary>
		/// Follows the same pattern as the function 06 switch, using the Function05Enabled
		/// accessors.
		/// </summary>
		[MonPermission(MonDevicePermissions.UpdateDevice)]
		[MonCallerAccess(IsAllowed = true)]
		[DisplayName("Use Function 05 for Single Coil Writes")]
		[Category("Data")]
		[MonSubCategory("Function")]
		public bool UseFunction05ForSingleCoilWrites { get => GetFunction05Enabled(); set => SetFunction05Enabled(value); }

		/// <summary>
		/// Backed by the LocalByteOrder accessors, so the value of this property is exactly what
		/// GetLocalByteOrder returns and SetLocalByteOrder receives.
		/// </summary>
		[MonPermission(MonDevicePermissions.UpdateDevice)]
		[MonCallerAccess(IsAllowed = true)]
		[DisplayName("Big Endian Byte Order")]
		[Category("Data")]
		[MonSubCategory("Encoding")]
		public bool UseBigEndianByteOrder { get => GetLocalByteOrder(); set => SetLocalByteOrder(value); }

		/// <summary>
		/// Only affects how 32-bit values are assembled from two 16-bit registers.
		/// </summary>
		[MonPermission(MonDevicePermissions.UpdateDevice)]
		[MonCallerAccess(IsAllowed = true)]
		[DisplayName("First Word Low in 32 Bit Value")]
		[Category("Data")]
		[MonSubCategory("Encoding")]
		public bool FirstWordLowIn32Bit { get => GetFirstWordLowIn32Bit(); set => SetFirstWordLowIn32Bit(value); }
		#endregion
	}
}
