namespace Briretec.Mos.Core.Devices
{
    /// <summary>
    /// Settings shared by a primary device and its prototype.
    /// </summary>
    public interface IMonCommonPrimaryDevice : IMonCommonDevice
    {
    }
}
