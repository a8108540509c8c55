using Briretec.Mos.Core.Devices.Runtime;

namespace Briretec.Mos.Stores.Common
{
    /// <summary>
    /// Credentials that a secure device shares with its prototype.
    /// </summary>
    public interface IMonCommonSecureDevice : IMonCommonCapacityDevice, IMonCommonSecureDriver
    {
    }
}
