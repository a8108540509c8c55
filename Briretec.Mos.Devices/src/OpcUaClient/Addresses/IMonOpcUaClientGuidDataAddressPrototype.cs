namespace Briretec.Mos.Devices.OpcUaClient.Addresses
{
    /// <summary>
    /// The prototype of an OPC UA client address with a GUID node identifier.
    /// </summary>
    public interface IMonOpcUaClientGuidDataAddressPrototype : IMonOpcUaClientDataAddressPrototype, IMonCommonOpcUaClientGuidDataAddress
    {
    }
}
