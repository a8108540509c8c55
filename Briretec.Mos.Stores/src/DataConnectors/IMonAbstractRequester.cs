using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.SubDevice;

namespace Briretec.Mos.Stores.DataConnectors
{
    /// <summary>
    /// A requester: the sub-device of a connector channel that reads and writes one query or endpoint.
    /// </summary>
    public interface IMonAbstractRequester : IMonCapacityDevice, IMonSubDevice, IMonCommonAbstractRequester
    {
    }
}
