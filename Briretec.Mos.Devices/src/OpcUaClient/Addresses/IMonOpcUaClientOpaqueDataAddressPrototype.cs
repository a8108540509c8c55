namespace Briretec.Mos.Devices.OpcUaClient.Addresses
{
    /// <summary>
    /// The prototype of an OPC UA client address with an opaque (byte string) node identifier.
    /// </summary>
    public interface IMonOpcUaClientOpaqueDataAddressPrototype : IMonOpcUaClientDataAddressPrototype, IMonCommonOpcUaClientOpaqueDataAddress
    {
    }
}
