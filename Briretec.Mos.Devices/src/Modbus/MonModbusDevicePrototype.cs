/*
 * Copies the Modbus settings of a device into a prototype and later writes them onto a new device.
 * The copying constructor reads every setting from an existing device. Fill is given a newly made
 * object: it lets the base prototype fill the shared device state, then assigns the stored values.
 * The id-based constructor copies nothing, so the settings hold their defaults until they are set
 * through the properties.
 */
using Briretec.Mos.Core;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;

namespace Briretec.Mos.Devices.Modbus
{
    /// <summary>
    /// TObject must be a Modbus device, so the constructor and Fill can read and write the same
    /// settings straight on the device.
    /// </summary>
    public abstract class MonModbusDevicePrototype<TOwner, TObject> : MonDevicePrototype<TOwner, TObject>, IMonModbusDevicePrototype where 
        TOwner : IMonTrackingObject, IMonContextDependent where TObject : IMonModbusDevice
    {
        /// <summary>
        /// original must not be null, because each setting is read from it right after the base
        /// constructor has run.
        /// </summary>
        protected MonModbusDevicePrototype([NotNull] TObject original, MonPrototypeSettings settings) : base(original, settings)
        {
            SlaveId = original.SlaveId;
            UseFunction06ForSingleRegisterWrites = original.UseFunction06ForSingleRegisterWrites;
            UseFunction05ForSingleCoilWrites = original.UseFunction05ForSingleCoilWrites;
            UseBigEndianByteOrder = original.UseBigEndianByteOrder;
            ReverseBitOrdering = original.ReverseBitOrdering;
            FirstWordLowIn32Bit = original.FirstWordLowIn32Bit;
            FirstDwordLowIn64Bit = original.FirstDwordLowIn64Bit;
            OutputCoilsBlockSize = original.OutputCoilsBlockSize;
            InputCoilsBlockSize = original.InputCoilsBlockSize;
            InternalRegistersBlockSize = original.InternalRegistersBlockSize;
            HoldingRegistersBlockSize = original.HoldingRegistersBlockSize;
            SwapBytesInString = original.SwapBytesInString;
            UseWriteBitmask = original.UseWriteBitmask;
            UseZeroBasedAddressing = original.UseZeroBasedAddressing;
            CodePage = original.CodePage;
        }

        /// <summary>
        /// No device is copied here, so every Modbus property stays at its default (zero for
        /// numbers, false for flags). Fill will write those defaults unless the properties are set
        /// first.
        /// </summary>
        protected MonModbusDevicePrototype(MonTextId originalId, IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings) : base(originalId, childPrototypes, settings)
        {
        }

        protected override void Fill(TObject newObject)
        {
            // Shared device state is filled by the base first, and the Modbus settings are
            // assigned after it.
            base.Fill(newObject);

            newObject.SlaveId = SlaveId;
            newObject.UseFunction06ForSingleRegisterWrites = UseFunction06ForSingleRegisterWrites;
            newObject.UseFunction05ForSingleCoilWrites = UseFunction05ForSingleCoilWrites;
            newObject.ReverseBitOrdering = ReverseBitOrdering;
            newObject.UseBigEndianByteOrder = UseBigEndianByteOrder;
            newObject.ReverseBitOrdering = ReverseBitOrdering;
            newObject.FirstWordLowIn32Bit = FirstWordLowIn32Bit;
            newObject.FirstDwordLowIn64Bit = FirstDwordLowIn64Bit;
            newObject.OutputCoilsBlockSize = OutputCoilsBlockSize;
            newObject.InputCoilsBlockSize = InputCoilsBlockSize;
            newObject.HoldingRegistersBlockSize = HoldingRegistersBlockSize;
            newObject.InternalRegistersBlockSize = InternalRegistersBlockSize;
            newObject.SwapBytesInString = SwapBytesInString;
            newObject.UseWriteBitmask = UseWriteBitmask;
            newObject.UseZeroBasedAddressing = UseZeroBasedAddressing;
            newObject.CodePage = CodePage;
        }

        /// <summary>
        /// Held as a byte, so the value is limited to 0–255.
        /// </summary>
        public byte SlaveId { get; set; }
        public bool UseFunction06ForSingleRegisterWrites { get; set; }
        public bool UseFunction05ForSingleCoilWrites { get; set; }
        public bool UseBigEndianByteOrder { get; set; }
        public bool ReverseBitOrdering { get; set; }
        public bool FirstWordLowIn32Bit { get; set; }
        public bool FirstDwordLowIn64Bit { get; set; }
        /// <summary>
        /// The block sizes are copied with no check, so a zero passes through to the new device
        /// unchanged.
        /// </summary>
        public uint OutputCoilsBlockSize { get; set; }
        public uint InputCoilsBlockSize { get; set; }
        public uint InternalRegistersBlockSize { get; set; }
        public uint HoldingRegistersBlockSize { get; set; }
        public bool SwapBytesInString { get; set; }
        public bool UseWriteBitmask { get; set; }
        public bool UseZeroBasedAddressing { get; set; }
        /// <summary>
        /// The code page is stored as a plain int and copied without any check.
        /// </summary>
        public int CodePage { get; set; }
    }
}
