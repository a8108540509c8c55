/*
 * Extends the IOA address with monitor settings: the ASDU type and read mode are bindable and
 * serialized, while Option is get-only and kept out of JSON by JsonIgnore.
 */
using Briretec.Mos.Core.Assembler;
using Briretec.Mos.Core.Json;
using Briretec.Mos.Core.ObjectModel.ComponentModel;
using Newtonsoft.Json;

namespace Briretec.Mos.Devices.IEC60870.Addresses.Monitor
{
    [Contracts]
    public interface IMonCommonMonitorDataAddress : IMonCommonIOADataAddress
    {
        [BindableProperty(Index = 21051)]
        [JsonProperty("asdu")]
        MonMonitorASDUType ASDUType { get; set; }

        [BindableProperty(Index = 21052), JsonIgnore]
        MonMonitorASDUOption Option { get; }
        
        [BindableProperty(Index = 21053)]
        [JsonProperty("read")]
        MonIEC60870ReadMode ReadMode { get; set; }

    }
}
