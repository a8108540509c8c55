/*
 * Common device settings for how many items one read or one write request carries, serialized
 * under short JSON keys and validated against 1, with the same constant used as label and as field
 * name.
 */
using System.ComponentModel;
using Briretec.Mos.Core.Validation;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.Devices.Runtime
{
    public interface IMonCommonCapacityDevice : IMonCommonDevice
    {
        public const string ItemsPerReadDisplayName = "Items per Read";

        public const string ItemsPerWriteDisplayName = "Items per Write";
        
        /// <summary>
        /// ItemsPerRequest is displayed as Items per Read, so the property name and the shown name
        /// differ.
        /// </summary>
        [JsonProperty("cpr")]
        [DisplayName(ItemsPerReadDisplayName)]
        [MonIntGreaterThanValidation(FieldName = ItemsPerReadDisplayName, Second = 1)]
        int ItemsPerRequest { get; set; }

        [JsonProperty("cpw")]
        [DisplayName(ItemsPerWriteDisplayName)]
        [MonIntGreaterThanValidation(FieldName = ItemsPerWriteDisplayName, Second = 1)]
        int ItemsPerWrite { get; set; }
    }
}
