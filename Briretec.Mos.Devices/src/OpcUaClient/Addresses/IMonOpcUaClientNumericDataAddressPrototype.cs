namespace Briretec.Mos.Devices.OpcUaClient.Addresses
{
    /// <summary>
    /// The prototype of an OPC UA client address with a numeric node identifier.
    /// </summary>
    public interface IMonOpcUaClientNumericDataAddressPrototype : IMonOpcUaClientDataAddressPrototype, IMonCommonOpcUaClientNumericDataAddress
    {
    }
}
