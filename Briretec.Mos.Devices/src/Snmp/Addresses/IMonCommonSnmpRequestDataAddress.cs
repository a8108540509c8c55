namespace Briretec.Mos.Devices.Snmp.Addresses
{
    /// <summary>
    /// An SNMP object (OID) read and written by requests, shared by an address and its prototype.
    /// </summary>
    public interface IMonCommonSnmpRequestDataAddress : IMonCommonSnmpDataAddress
    {
    }
}
