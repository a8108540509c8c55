namespace Briretec.Mos.Devices.IEC60870.CS104
{
    /// <summary>
    /// Settings shared by the IEC 60870-5-104 devices and their prototypes.
    /// </summary>
    public interface IMonCommonIEC104Device : IMonCommonIEC60870Device
    {
    }
}
