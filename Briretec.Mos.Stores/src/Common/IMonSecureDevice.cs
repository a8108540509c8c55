using Briretec.Mos.Core.Devices;

namespace Briretec.Mos.Stores.Common
{
    /// <summary>
    /// A device that signs in with a user name and password.
    /// </summary>
    public interface IMonSecureDevice : IMonCapacityDevice, IMonCommonSecureDevice
    {
    }
}
