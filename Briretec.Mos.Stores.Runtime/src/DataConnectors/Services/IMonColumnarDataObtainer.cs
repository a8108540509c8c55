using Briretec.Mos.Core.Devices.Runtime.Obtainers;

namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
    /// <summary>
    /// An obtainer that reads rows and columns (SQL) or paths (REST) of a requester.
    /// </summary>
    public interface IMonColumnarDataObtainer : IMonBaseObtainer
    {
    }
}
