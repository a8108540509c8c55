using Briretec.Mos.Core.Devices;

namespace Briretec.Mos.Stores.DataConnectors
{
    /// <summary>
    /// The prototype of a data connector channel.
    /// </summary>
    public interface IMonAbstractConnectorChannelPrototype : IMonPrimaryDevicePrototype, IMonCapacityDevicePrototype, IMonCommonAbstractConnectorChannel
    {
    }
}
