namespace Briretec.Mos.Core.Devices
{
    /// <summary>
    /// Settings shared by a device that sends data unprompted and its prototype.
    /// </summary>
    public interface IMonCommonEventDevice : IMonCommonDevice
    {
    }
}
