namespace Briretec.Mos.Devices.IEC60870.CS104
{
    /// <summary>
    /// Settings shared by an IEC 60870-5-104 sub-device and its prototype.
    /// </summary>
    public interface IMonCommonIEC104SubDevice : IMonCommonIEC104Device, IMonCommonIEC60870SubDevice
    {
    }
}
