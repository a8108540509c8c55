/*
 * Describes an address into path-structured data. Path and ValuePath carry both blank and path
 * validation, while StatusPath and TimestampPath carry only path validation, so no blank check
 * applies to them. Each label constant serves as both the display name and the validation name.
 */
using System.ComponentModel;
using Briretec.Common.Infrastructure;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Stores.Common;
using Briretec.Mos.Stores.DataConnectors.Validation;
using Newtonsoft.Json;

namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    public interface IMonCommonPathDataAddress : IMonCommonSpecificConnectorAddress
    {
        public const string PathDisplayName = "Path";
        public const string ValuePathDisplayName = "Value Path";
        public const string StatusPathDisplayName = "Status Path";
        public const string TimestampPathDisplayName = "Timestamp Path";

        [MonBlankValidation(PathDisplayName)]
        [MonPathValidation(PathDisplayName)]
        [DisplayName(PathDisplayName)]
        string Path { get; set; }

        [MonBlankValidation(ValuePathDisplayName)]
        [MonPathValidation(ValuePathDisplayName)]
        [DisplayName(ValuePathDisplayName)]
        string ValuePath { get; set; }

        [MonPathValidation(StatusPathDisplayName)]
        [DisplayName(StatusPathDisplayName)]
        string StatusPath { get; set; }

        [MonPathValidation(TimestampPathDisplayName)]
        [DisplayName(TimestampPathDisplayName)]
        string TimestampPath { get; set; }

        /// <summary>
        /// This has a getter only and is hidden from Newtonsoft JSON and from metadata, so it is
        /// neither written out nor read back with the address; each implementation supplies it.
        /// </summary>
        [JsonIgnore]
        [MonIgnoreMetadata]
        MonPathAddressType PathType { get; }
    }
}
