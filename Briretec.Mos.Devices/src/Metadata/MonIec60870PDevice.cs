using Briretec.Mos.Core.Devices;
using Briretec.Mos.Devices.IEC60870;

namespace Briretec.Mos.Devices.Metadata
{
    /// <summary>
    /// Names of the settings of the IEC 60870-5 devices, as the keys of the metadata tables in
    /// MonDeviceMetadata.
    /// </summary>
    public static class MonIec60870PDevice
    {
        public const string PropCommandWaitTime = nameof(IMonCommonIEC60870Device.CommandWaitTime);
        public const string PropEnableReads = nameof(IMonCommonIEC60870Device.EnableReads);
        public const string PropTestInterval = nameof(IMonCommonIEC60870Device.TestInterval);
        public const string PropTestMode = nameof(IMonCommonIEC60870Device.TestMode);
        public const string PropTimeSyncInterval = nameof(IMonCommonIEC60870Device.TimeSyncInterval);
        public const string PropPollingMode = nameof(IMonCommonDevice.PollingMode);
        public const string PropWriteMode = nameof(IMonCommonDevice.WriteMode);
    }
}
