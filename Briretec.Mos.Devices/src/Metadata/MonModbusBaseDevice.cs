using Briretec.Mos.Core.Devices;
using Briretec.Mos.Devices.Modbus;

namespace Briretec.Mos.Devices.Metadata
{
    /// <summary>
    /// Names of the settings that all Modbus devices share, as the keys of the metadata tables in
    /// MonDeviceMetadata.
    /// </summary>
    public static class MonModbusBaseDevice
    {
        public const string PropSlaveId = nameof(IMonCommonModbusDevice.SlaveId);
        public const string PropOutputCoilsBlockSize = nameof(IMonCommonModbusDevice.OutputCoilsBlockSize);
        public const string PropInputCoilsBlockSize = nameof(IMonCommonModbusDevice.InputCoilsBlockSize);
        public const string PropInternalRegistersBlockSize = nameof(IMonCommonModbusDevice.InternalRegistersBlockSize);
        public const string PropHoldingRegistersBlockSize = nameof(IMonCommonModbusDevice.HoldingRegistersBlockSize);
        public const string PropUseFunction06ForSingleRegisterWrites = nameof(IMonCommonModbusDevice.UseFunction06ForSingleRegisterWrites);
        public const string PropUseFunction05ForSingleCoilWrites = nameof(IMonCommonModbusDevice.UseFunction05ForSingleCoilWrites);
        public const string PropUseWriteBitmask = nameof(IMonCommonModbusDevice.UseWriteBitmask);
        public const string PropUseBigEndianByteOrder = nameof(IMonCommonModbusDevice.UseBigEndianByteOrder);
        public const string PropFirstWordLowIn32Bit = nameof(IMonCommonModbusDevice.FirstWordLowIn32Bit);
        public const string PropFirstDwordLowIn64Bit = nameof(IMonCommonModbusDevice.FirstDwordLowIn64Bit);
        public const string PropReverseBitOrdering = nameof(IMonCommonModbusDevice.ReverseBitOrdering);
        public const string PropSwapBytesInString = nameof(IMonCommonModbusDevice.SwapBytesInString);
        public const string PropUseZeroBasedAddressing = nameof(IMonCommonModbusDevice.UseZeroBasedAddressing);
        public const string PropOperationMode = nameof(IMonCommonPrimaryModbusDevice.OperationMode);
        public const string PropWriteHandling = nameof(IMonCommonPrimaryModbusDevice.WriteHandling);
        public const string PropTransactionThreshold = nameof(IMonCommonModbusTcpDevice.TransactionThreshold);
        public const string PropWriteMode = nameof(IMonCommonDevice.WriteMode);
        public const string PropWritesPerOneLoop = nameof(IMonCommonDevice.WritesPerOneLoop);
    }
}
