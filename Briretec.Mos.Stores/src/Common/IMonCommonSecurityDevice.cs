using Briretec.Mos.Core.Devices.Runtime;

namespace Briretec.Mos.Stores.Common
{
    /// <summary>
    /// Credential and SSL settings that a security device shares with its prototype.
    /// </summary>
    public interface IMonCommonSecurityDevice : IMonCommonCapacityDevice, IMonCommonSecurityPlugin
    {
    }
}
