using Briretec.Mos.Core.DataAddress;

namespace Briretec.Mos.Devices.OpcUaClient.Addresses
{
    /// <summary>
    /// The prototype of an OPC UA client address (a node id).
    /// </summary>
    public interface IMonOpcUaClientDataAddressPrototype : IMonDataAddressPrototype, IMonCommonOpcUaClientDataAddress
    {
    }
}
