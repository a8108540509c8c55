namespace Briretec.Mos.Devices.OpcUaClient.Addresses
{
    /// <summary>
    /// An OPC UA client address with a string node identifier.
    /// </summary>
    public interface IMonOpcUaClientStringDataAddress : IMonOpcUaClientDataAddress, IMonCommonOpcUaClientStringDataAddress
    {
    }
}
