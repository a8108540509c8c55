/*
 * Adds to the monitor address a bindable spontaneous transmission flag, serialized under the JSON
 * key ussportrans.
 */
using Briretec.Mos.Core.Assembler;
using Briretec.Mos.Core.Json;
using Briretec.Mos.Core.Misc;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.ComponentModel;
using Briretec.Mos.Core.Validation;
using Newtonsoft.Json;

namespace Briretec.Mos.Devices.IEC60870.Addresses.Monitor
{
    [Contracts]
    public interface IMonCommonValueDataAddress : IMonCommonMonitorDataAddress
    {
        /// <summary>
        /// Index 21054 follows the three monitor fields at 21051 to 21053.
        /// </summary>
        [BindableProperty(Index = 21054)]
        [JsonProperty("ussportrans")]
        bool SpontTransmission { get; set; }
    }
}
