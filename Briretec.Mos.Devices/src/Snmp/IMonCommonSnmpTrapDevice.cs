namespace Briretec.Mos.Devices.Snmp
{
    /// <summary>
    /// Settings shared by an SNMP trap receiver and its prototype.
    /// </summary>
    public interface IMonCommonSnmpTrapDevice : IMonCommonSnmpDevice
    {
    }
}
