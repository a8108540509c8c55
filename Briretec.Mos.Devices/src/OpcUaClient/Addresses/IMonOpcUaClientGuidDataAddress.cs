namespace Briretec.Mos.Devices.OpcUaClient.Addresses
{
    /// <summary>
    /// An OPC UA client address with a GUID node identifier.
    /// </summary>
    public interface IMonOpcUaClientGuidDataAddress : IMonOpcUaClientDataAddress, IMonCommonOpcUaClientGuidDataAddress
    {
    }
}
