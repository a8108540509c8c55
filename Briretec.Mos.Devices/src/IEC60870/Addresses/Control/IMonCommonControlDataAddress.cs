/*
 * Extends the IOA address contract with the settings of a control command: ASDU type, option,
 * sub-option and a timestamp flag, each bindable and serialized under a short JSON key.
 */
using Briretec.Mos.Core.Assembler;
using Briretec.Mos.Core.Json;
using Briretec.Mos.Core.ObjectModel.ComponentModel;
using Newtonsoft.Json;

namespace Briretec.Mos.Devices.IEC60870.Addresses.Control
{
    [Contracts]
    public interface IMonCommonControlDataAddress : IMonCommonIOADataAddress
    {
        /// <summary>
        /// Uses the same binding indexes, 21051 to 21053, as the ASDU fields of the monitor address
        /// contract.
        /// </summary>
        [BindableProperty(Index = 21051)]
        [JsonProperty("asdu")]
        MonControlASDUType ASDUType { get; set; }

        [BindableProperty(Index = 21052)]
        [JsonProperty("opt")]
        MonControlASDUOption Option { get; set; }

        [BindableProperty(Index = 21053)]
        [JsonProperty("sopt")]
        MonControlASDUSubOption SubOption { get; set; }

        [BindableProperty(Index = 21054)]
        [JsonProperty("usets")]
        bool UseTimestamp { get; set; }
    }
}
