/*
 * Adds the settings of a primary Modbus device: master or slave mode, a retry count from 0 to 10,
 * and the write handling choice serialized under wrthndl.
 */
using Briretec.Mos.Core.Assembler;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Misc;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Devices.Common;
using Briretec.Mos.Core.Json;
using Briretec.Mos.Core.ObjectModel.ComponentModel;

using Newtonsoft.Json;
namespace Briretec.Mos.Devices.Modbus
{
    [Contracts]
    [VisibleSummaries(VisibleObjectSummaries.InModule)]
    public interface IMonCommonPrimaryModbusDevice : IMonCommonModbusDevice
    {
        [VerboseName]
        [BindableProperty(Index = 1)]
        MonModbusOperationMode OperationMode { get; set; }

        [VerboseName]
        [BindableProperty(Index = 4)]
        [Range(MinValue = 0, MaxValue = 10)]
        int Retries { get; set; }

        /// <summary>
        /// Index 14051 sits apart from the small indexes; the IEC 104 contract uses the same enum
        /// and JSON key.
        /// </summary>
        [VerboseName]
        [BindableProperty(Index = 14051)]
        [JsonProperty("wrthndl")]
        MonWriteHandlingType WriteHandling { get; set; }
    }
}
