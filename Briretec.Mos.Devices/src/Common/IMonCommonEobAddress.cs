/*
 * Declares a contract with one bindable flag, EndOfBlock, which Newtonsoft JSON reads and writes
 * under the key eob.
 */
using Briretec.Mos.Core.Assembler;
using Briretec.Mos.Core.Json;
using Briretec.Mos.Core.TypeConverters;
using Briretec.Mos.Core.Validation;
using Newtonsoft.Json;
using Briretec.Common.Infrastructure;

namespace Briretec.Mos.Devices.Common
{
    [Contracts]
    public interface IMonCommonEobAddress
    {
        [BindableProperty]
        [JsonProperty("eob")]
        bool EndOfBlock { get; set; }
    }
}
