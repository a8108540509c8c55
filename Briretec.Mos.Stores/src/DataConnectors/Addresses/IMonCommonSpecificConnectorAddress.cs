/*
 * Adds a read-only connector type, excluded from JSON and metadata, that each implementing address
 * reports itself.
 */
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Metadata;
using Newtonsoft.Json;

namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    public interface IMonCommonSpecificConnectorAddress : IMonCommonConnectorAddress
    {
        [JsonIgnore]
        [MonIgnoreMetadata()]
        MonConnectorType ConnectorType { get; }
    }
}
