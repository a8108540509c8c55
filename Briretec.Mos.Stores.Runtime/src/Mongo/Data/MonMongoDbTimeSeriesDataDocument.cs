using System;

using MongoDB.Bson.Serialization.Attributes;

namespace Briretec.Mos.Stores.Runtime.Mongo.Data
{
  /// <summary>
  /// A representation of time series data stored with MongoDB.
  /// </summary>
  public sealed class MonMongoDbTimeSeriesDataDocument : MonMongoTimeSeriesDataDocument
  {
    /// <summary>
    /// Gets or sets the date that the data should expire (as UTC).
    /// </summary>
    /// <value>The date and time of expiration.</value>
    [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime expireAt { get; set; }
  }
}
