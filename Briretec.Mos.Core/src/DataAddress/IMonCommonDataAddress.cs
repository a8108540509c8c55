/*
 * Members shared by every data address form. The data type goes to JSON under key DT through its
 * own converter and is shown as Data Type. The prohibition flag is read-only and hidden from
 * metadata.
 */
using System;
using System.ComponentModel;
using Briretec.Mos.Core.DataTypes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Briretec.Mos.Core.DataAddress
{
    public interface IMonCommonDataAddress
    {
        const string DATA_TYPE_DISPLAY_NAME = "Data Type";

        [DisplayName(DATA_TYPE_DISPLAY_NAME)]
        [JsonProperty("DT")]
        [JsonConverter(typeof(Json.MonDataTypeJsonConverter))]
        MonDataType DataType { get; set; }

        [Metadata.MonIgnoreMetadata]
        bool IsProhibited { get; }
    }
}
