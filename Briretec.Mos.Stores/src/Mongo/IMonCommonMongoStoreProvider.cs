/*
 * Mongo store settings: a document time-to-live, switches for creating metadata, metadata indexes
 * and data indexes, the NoSQL flavour, and the number of samples per document.
 */
using Briretec.Common.Infrastructure;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Metadata;

namespace Briretec.Mos.Stores.Mongo
{
    public interface IMonCommonMongoStoreProvider : IMonCommonMongoPlugin
    {
        int DocumentTtl { get; set; }

        bool CreateMetadataIndexes { get; set; }

        bool CreateDataIndexes { get; set; }

        MonNoSqlType NoSqlType { get; set; }

        int SamplesPerDocument { get; set; }
        
        bool CreateMetadata { get; set; }
    }
}
