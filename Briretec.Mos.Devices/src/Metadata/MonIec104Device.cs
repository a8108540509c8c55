using Briretec.Mos.Core.Devices;
using Briretec.Mos.Devices.IEC60870;
using Briretec.Mos.Devices.IEC60870.CS104;

namespace Briretec.Mos.Devices.Metadata
{
    /// <summary>
    /// Names of the settings of the IEC 60870-5-104 channel, as the keys of the metadata tables in
    /// MonDeviceMetadata.
    /// </summary>
    public static class MonIec104Device
    {
        public const string PropHost = nameof(IMonCommonIEC104PrimaryDevice.Host);
        public const string PropPort = nameof(IMonCommonIEC104PrimaryDevice.Port);
        public const string PropT0 = nameof(IMonCommonIEC104PrimaryDevice.T0);
        public const string PropT1 = nameof(IMonCommonIEC104PrimaryDevice.T1);
        public const string PropT2 = nameof(IMonCommonIEC104PrimaryDevice.T2);
        public const string PropT3 = nameof(IMonCommonIEC104PrimaryDevice.T3);
        public const string PropK = nameof(IMonCommonIEC104PrimaryDevice.K);
        public const string PropW = nameof(IMonCommonIEC104PrimaryDevice.W);
        public const string PropRequestTimeout = nameof(IMonCommonDevice.RequestTimeout);
        public const string PropSizeOfCOT = nameof(IMonCommonIEC60870PrimaryDevice.SizeOfCOT);
        public const string PropSizeOfIOA = nameof(IMonCommonIEC60870PrimaryDevice.SizeOfIOA);
    }
}
