using Briretec.Mos.Core.Devices;
using Briretec.Mos.Devices.S7;

namespace Briretec.Mos.Devices.Metadata
{
    /// <summary>
    /// Names of the settings of the Siemens S7 channel, as the keys of the metadata tables in
    /// MonDeviceMetadata.
    /// </summary>
    public static class MonSiemensDevice
    {
        public const string PropHost = nameof(IMonCommonS7Device.Host);
        public const string PropRack = nameof(IMonCommonS7Device.Rack);
        public const string PropSlot = nameof(IMonCommonS7Device.Slot);
        public const string PropPort = nameof(IMonCommonS7Device.Port);
        public const string PropConnectionType = nameof(IMonCommonS7Device.ConnectionType);
        public const string PropMaxPduSize = nameof(IMonCommonS7Device.MaxPduSize);
        public const string PropWriteMode = nameof(IMonCommonDevice.WriteMode);
        public const string PropWritesPerOneLoop = nameof(IMonCommonDevice.WritesPerOneLoop);
    }
}
