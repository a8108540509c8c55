/*
 * Declares the SNMP target: a host that validation requires to be non-empty, a port bounded 1 to
 * 65535, and a community string.
 */
using Briretec.Mos.Core.Assembler;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Misc;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Validation;

namespace Briretec.Mos.Devices.Snmp
{
    using Briretec.Mos.Core.Devices.SubDevice;

    [Contracts]
    [VisibleSummaries(VisibleObjectSummaries.InModule)]
    public interface IMonCommonSnmpDevice : IMonCommonDevice
    {
        [VerboseName]
        [BindableProperty(Index = 1)]
        [Validation(UseNotEmpty = true)]
        string Host { get; set; }

        [VerboseName]
        [BindableProperty(Index = 2)]
        [Range(MinValue = 1, MaxValue = 65535)]
        int Port { get; set; }

        /// <summary>
        /// Community carries no validation attribute.
        /// </summary>
        [VerboseName]
        [BindableProperty(Index = 3)] string Community { get; set; }
    }
}
