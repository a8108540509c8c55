using Briretec.Mos.Core.Devices;

namespace Briretec.Mos.Stores.Common
{
    /// <summary>
    /// A legacy device with credential and SSL settings.
    /// </summary>
    public interface IMonSecurityDevice : IMonCapacityDevice, IMonCommonSecurityDevice
    {
    }
}
