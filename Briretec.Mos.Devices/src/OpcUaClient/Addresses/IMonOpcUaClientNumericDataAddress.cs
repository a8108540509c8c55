namespace Briretec.Mos.Devices.OpcUaClient.Addresses
{
    /// <summary>
    /// An OPC UA client address with a numeric node identifier.
    /// </summary>
    public interface IMonOpcUaClientNumericDataAddress : IMonOpcUaClientDataAddress, IMonCommonOpcUaClientNumericDataAddress
    {
    }
}
