using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.SubDevice;

namespace Briretec.Mos.Stores.DataConnectors
{
    /// <summary>
    /// The prototype of a requester.
    /// </summary>
    public interface IMonAbstractRequesterPrototype : IMonCapacityDevicePrototype, IMonSubDevicePrototype, IMonCommonAbstractRequester
    {
    }
}
