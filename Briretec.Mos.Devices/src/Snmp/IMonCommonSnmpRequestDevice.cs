/*
 * Adds request settings to the SNMP device and capacity contracts: the protocol version, and a
 * retry count from 0 to 10 stored as ushort.
 */
using Briretec.Mos.Core.Assembler;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Misc;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Validation;

namespace Briretec.Mos.Devices.Snmp
{
    using Briretec.Mos.Core.Devices.SubDevice;

    [Contracts]
    [VisibleSummaries(VisibleObjectSummaries.InModule)]
    public interface IMonCommonSnmpRequestDevice : IMonCommonSnmpDevice, IMonCommonCapacityDevice
    {
        [VerboseName]
        [BindableProperty(Index = 1)]
        MonSnmpVersion Version { get; set; }

        [VerboseName]
        [BindableProperty(Index = 2)]
        [Range(MinValue = 0, MaxValue = 10)]
        ushort Retries { get; set; }
    }
}
