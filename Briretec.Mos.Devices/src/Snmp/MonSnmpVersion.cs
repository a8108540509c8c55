/*
 * Names two SNMP versions, stored as long values: V1 is 0 and V2 is 1.
 */
namespace Briretec.Mos.Devices.Snmp
{
    public enum MonSnmpVersion : long
    {
        V1,
        V2
    }
}
