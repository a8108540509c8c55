namespace Briretec.Mos.Stores.Runtime.Mongo.Data
{
  /// <summary>
  /// A representation of time series data stored in Azure CosmosDB using MongoDB API.
  /// </summary>
  public sealed class MonCosmosTimeSeriesDataDocument : MonMongoTimeSeriesDataDocument
  {
    /// <summary>
    /// Gets or sets the TTL for the data document (in seconds).
    /// </summary>
    /// <value>The ttl.</value>
    public int ttl { get; set; }
  }
}
