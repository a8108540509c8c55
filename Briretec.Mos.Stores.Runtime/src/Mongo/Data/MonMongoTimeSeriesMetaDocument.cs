namespace Briretec.Mos.Stores.Runtime.Mongo.Data
{
  using MongoDB.Bson.Serialization.Attributes;
  using MongoDB.Bson.Serialization.IdGenerators;

  /// <summary>
  /// A representation of a document that supports storing metadata about a particular time series.
  /// </summary>
  public sealed class MonMongoTimeSeriesMetaDocument
  {
    /// <summary>
    /// Gets or sets the id of this document (same as tspath).
    /// </summary>
    /// <value>The identifier.</value>
    [BsonId(IdGenerator = typeof(StringObjectIdGenerator))]
    public string Id { get; set; }

    /// <summary>
    /// Gets or sets the store UID.
    /// </summary>
    /// <value>The s uid.</value>
    public string suid { get; set; }

    /// <summary>
    /// Gets or sets the puid for this time series (all data points will be grouped by this).
    /// </summary>
    /// <value>The p uid.</value>
    public string puid { get; set; }

    /// <summary>
    /// Gets or sets the tspath for this time series.
    /// </summary>
    /// <value>The tspath.</value>
    public string tspath { get; set; }

    /// <summary>
    /// Gets or sets the tsuid for the data point.
    /// </summary>
    /// <value>The t suid.</value>
    public string tsuid { get; set; }

    /// <summary>
    /// Gets or sets the com (for persisting the compression type used).
    /// </summary>
    /// <value>The com.</value>
    public string com { get; set; }
  }
}
