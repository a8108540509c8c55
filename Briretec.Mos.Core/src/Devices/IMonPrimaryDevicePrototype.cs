namespace Briretec.Mos.Core.Devices
{
    /// <summary>
    /// The prototype of a primary device (a channel).
    /// </summary>
    public interface IMonPrimaryDevicePrototype : IMonDevicePrototype, IMonCommonPrimaryDevice
    {
    }
}
