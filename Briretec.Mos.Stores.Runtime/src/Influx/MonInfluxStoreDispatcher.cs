namespace Briretec.Mos.Stores.Runtime.Influx
{
  using System;

  using Briretec.Mos.Core.Stores.Runtime;
  using Briretec.Mos.Core.TimeSeries.Runtime;
  using Briretec.Mos.Stores.Influx.Addresses;
  using Briretec.Mos.Stores.Runtime.Influx.Driver;

  /// <summary>
  /// A Briretec Time Series store dispatcher for Influx.
  /// </summary>
  public sealed class MonInfluxStoreDispatcher : MonTSSController<MonRuntimeInfluxStoreProvider, IMonInfluxStoreAddressPrototype, MonInfluxStoreDispatcherMetadata>
  {
    /// <summary>
    /// The min influx timestamp
    /// Reference: https://v2.docs.influxdata.com/v2.0/reference/syntax/line-protocol/#timestamp
    /// </summary>
    public readonly DateTime MinInfluxTimestamp = new DateTime(1677, 9, 22, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// The max influx timestamp
    /// Reference: https://v2.docs.influxdata.com/v2.0/reference/syntax/line-protocol/#timestamp
    /// </summary>
    public readonly DateTime MaxInfluxTimestamp = new DateTime(2262, 4, 11, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// Initializes a new instance of the <see cref="MonInfluxStoreDispatcher"/> class.
    /// </summary>
    /// <param name="storeProvider">The input store provider.</param>
    /// <param name="timeSeries">The timeseries managed by this controller.</param>
    /// <param name="frozenAddress">The frozen address at the time this was created.</param>
    public MonInfluxStoreDispatcher(MonRuntimeInfluxStoreProvider storeProvider, MonRuntimeTimeSeries timeSeries, IMonInfluxStoreAddressPrototype frozenAddress)
      : base(storeProvider, timeSeries, frozenAddress)
    {
    }

    /// <summary>
    /// Determines whether the specified point is considered a valid point within the store controller.
    /// </summary>
    /// <param name="point">The point.</param>
    /// <returns><c>true</c> if the specified point is considered a valid point within the store controller; otherwise, <c>false</c>.</returns>
    protected override bool IsValidPoint(MonSingleValueDataPoint point)
    {
      // perform in-line timestamp check
      if (point.UtcTime > this.MaxInfluxTimestamp || point.UtcTime < this.MinInfluxTimestamp)
      {
        // A point outside the line-protocol timestamp range is rejected here instead of being
        // sent, because Influx cannot represent it. Both bounds are exclusive of rejection: a
        // point exactly at MinInfluxTimestamp or MaxInfluxTimestamp still passes.
        return false;
      }

      // Only the timestamp is checked here. The value and status of the point are not inspected by
      // this override.
      return true;
    }
  }
}
