using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.SubDevice;
using Briretec.Mos.Devices.IEC60870;
using Briretec.Mos.Devices.Modbus;
using Briretec.Mos.Devices.S7;

namespace Briretec.Mos.Devices.Metadata
{
    /// <summary>
    /// Names of the settings that devices of several protocols share, as the keys of the metadata
    /// tables in MonDeviceMetadata.
    /// </summary>
    public static class MonDevice
    {
        public const string PropActionAfterCommLost = nameof(IMonCommonDevice.ActionAfterCommLost);
        public const string PropCodePage = nameof(IMonCommonModbusDevice.CodePage);
        public const string PropConnectionTimeout = nameof(IMonCommonS7Device.ConnectionTimeout);
        public const string PropDeviceTimeZone = nameof(IMonCommonIEC60870Device.DeviceTimeZone);
        public const string PropDiscardOldest = nameof(IMonCommonIEC60870Device.DiscardOldest);
        public const string PropOperationMode = nameof(IMonCommonPrimaryModbusDevice.OperationMode);
        public const string PropPriority = nameof(IMonCommonSubDevice.Priority);
        public const string PropReadsPerOneLoop = nameof(IMonCommonDevice.ReadsPerOneLoop);
        public const string PropRequestTimeout = nameof(IMonCommonDevice.RequestTimeout);
        public const string PropRetries = nameof(IMonCommonPrimaryModbusDevice.Retries);
        public const string PropSubDeviceTypes = nameof(IMonDeviceBase.SubDeviceTypes);
        public const string PropSubDevices = nameof(IMonDeviceBase.SubDevices);
        public const string PropWriteHandling = nameof(IMonCommonPrimaryModbusDevice.WriteHandling);
        public const string PropWritesPerOneLoop = nameof(IMonCommonDevice.WritesPerOneLoop);
    }
}
