namespace Briretec.Mos.Devices.OpcUaClient.Addresses
{
    /// <summary>
    /// An OPC UA client address with an opaque (byte string) node identifier.
    /// </summary>
    public interface IMonOpcUaClientOpaqueDataAddress : IMonOpcUaClientDataAddress, IMonCommonOpcUaClientOpaqueDataAddress
    {
    }
}
