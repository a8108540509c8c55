namespace Briretec.Mos.Stores.Runtime.Mongo.Data
{
  using System;
  using System.Collections.Generic;
  using MongoDB.Bson.Serialization.Attributes;

  /// <summary>
  /// A base representation of data that is stored in mongo time series documents.
  /// </summary>
  public abstract class MonMongoTimeSeriesDataDocument
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="MonMongoTimeSeriesDataDocument"/> class.
    /// </summary>
    protected MonMongoTimeSeriesDataDocument()
    {
      // Starting with an empty list means a new block serializes with an empty samples array
      // rather than null, so code appending samples needs no null check. Documents read back may
      // still lack samples, since the summary notes they can be absent when bulk transactions were
      // used, and then this list stays empty.
      this.samples = new List<MonMongoTimeSeriesSample>();
    }

    /// <summary>
    /// Gets or sets the id of the metadata record that this data is associated with.
    /// </summary>
    /// <value>The time series id.</value>
    public string tsid { get; set; }

    #region Time Series State

    /// <summary>
    /// Gets or sets the start time (as UTC) of the time series data block.
    /// </summary>
    /// <value>The zero timestamp.</value>
    [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime tzero { get; set; }

    /// <summary>
    /// Gets or sets the time of the first reported time within the time series block (as UTC).
    /// </summary>
    /// <value>The time of the first timestamp.</value>
    [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime? tfirst { get; set; }

    /// <summary>
    /// Gets or sets the time of the last reported time within the time series block (as UTC).
    /// </summary>
    /// <value>The time of the last timestamp.</value>
    [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime tlast { get; set; }

    /// <summary>
    /// Gets or sets the last reported value within the time series block.
    /// </summary>
    /// <value>The last value.</value>
    public double vlast { get; set; }

    /// <summary>
    /// Gets or sets the minimum reported value within the time series block.
    /// </summary>
    /// <value>The minimum value.</value>
    public double? vmin { get; set; }

    /// <summary>
    /// Gets or sets the maximum reported value within the time series block.
    /// </summary>
    /// <value>The maximum value.</value>
    public double? vmax { get; set; }

    /// <summary>
    /// Gets or sets the sum of all reported values within the time series block.
    /// </summary>
    /// <value>The sum of values.</value>
    public double? vsum { get; set; }

    /// <summary>
    /// Gets or sets the number of observations within the time series block.
    /// </summary>
    /// <value>The number of values.</value>
    public int? vnum { get; set; }

    /// <summary>
    /// Gets or sets the number of samples kept within the series.
    /// </summary>
    /// <value>The number of samples.</value>
    public int nsamples { get; set; }


    /// <summary>
    /// Gets or sets the samples within the time series (may not be present if bulk transactions were used).
    /// </summary>
    /// <value>The samples.</value>
    public List<MonMongoTimeSeriesSample> samples { get; set; }

    /// <summary>
    /// Gets or sets the values of the period by slot: slot i holds the value at tzero plus i sample
    /// steps.
    /// </summary>
    /// <value>The values by slot.</value>
    public double[] vsamples { get; set; }

    #endregion
  }
}
