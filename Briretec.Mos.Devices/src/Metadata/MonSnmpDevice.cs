using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Devices.Snmp;

namespace Briretec.Mos.Devices.Metadata
{
    /// <summary>
    /// Names of the settings of the SNMP devices, as the keys of the metadata tables in
    /// MonDeviceMetadata.
    /// </summary>
    public static class MonSnmpDevice
    {
        public const string PropHost = nameof(IMonCommonSnmpDevice.Host);
        public const string PropPort = nameof(IMonCommonSnmpDevice.Port);
        public const string PropCommunity = nameof(IMonCommonSnmpDevice.Community);
        public const string PropVersion = nameof(IMonCommonSnmpRequestDevice.Version);
        public const string PropItemsPerRequest = nameof(IMonCommonCapacityDevice.ItemsPerRequest);
        public const string PropItemsPerWrite = nameof(IMonCommonCapacityDevice.ItemsPerWrite);
        public const string PropWriteMode = nameof(IMonCommonDevice.WriteMode);
        public const string PropWritesPerOneLoop = nameof(IMonCommonDevice.WritesPerOneLoop);
    }
}
