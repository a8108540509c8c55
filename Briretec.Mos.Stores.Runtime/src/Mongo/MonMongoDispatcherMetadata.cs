/*
 * Holds one time series identifier, set once at construction, as the key type that the Mongo store
 * dispatcher is parameterised with.
 */
using Briretec.Mos.Core.Stores.Runtime;

namespace Briretec.Mos.Stores.Runtime.Mongo
{
    public sealed class MonMongoDispatcherMetadata : MonTSSControllerKey
    {
        public MonMongoDispatcherMetadata(string timeSeriesId)
        {
            TimeSeriesId = timeSeriesId;
        }

        public string TimeSeriesId { get; private set; }
    }
}
