namespace Briretec.Mos.Devices.OpcUaClient.Addresses
{
    /// <summary>
    /// The prototype of an OPC UA client address with a string node identifier.
    /// </summary>
    public interface IMonOpcUaClientStringDataAddressPrototype : IMonOpcUaClientDataAddressPrototype, IMonCommonOpcUaClientStringDataAddress
    {
    }
}
