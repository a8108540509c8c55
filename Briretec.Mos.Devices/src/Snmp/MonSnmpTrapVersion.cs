/*
 * Trap kinds with explicit values: TrapV1 0, TrapV2 1 and Inform 2.
 */
namespace Briretec.Mos.Devices.Snmp
{
    using Briretec.Mos.Core.TypeConverters;

    using Briretec.Common.Infrastructure;

    public enum MonSnmpTrapVersion : long
    {
        TrapV1 = 0,
        TrapV2 = 1,
        Inform = 2
    }
}
