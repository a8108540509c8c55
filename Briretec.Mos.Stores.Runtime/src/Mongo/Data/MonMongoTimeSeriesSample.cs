namespace Briretec.Mos.Stores.Runtime.Mongo.Data
{
  /// <summary>
  /// Represents a time series data sample for a particular signal.
  /// </summary>
  public sealed class MonMongoTimeSeriesSample
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="MonMongoTimeSeriesSample"/> class.
    /// </summary>
    /// <param name="o">The o.</param>
    /// <param name="v">The v.</param>
    /// <param name="s">The s.</param>
    public MonMongoTimeSeriesSample(int o, double v, int s)
    {
      // The offset is an int count of milliseconds from tzero, so one block can span at most about
      // 24.8 days (int.MaxValue ms) before the offset overflows. For example, a sample 90 seconds
      // after tzero is stored as o = 90000.
      this.o = o;
      // The value and status are stored as given, with no range check, so NaN or infinity pass
      // through to serialization unchanged.
      this.v = v;
      this.s = s;
    }

    /// <summary>
    /// Gets the milliseconds offset from time zero.
    /// </summary>
    /// <value>The offset from the zero time (in milliseconds).</value>
    public int o { get; private set; }

    /// <summary>
    /// Gets the relevant double floating point value observed at the specific offset after the zero time.
    /// </summary>
    /// <value>The value.</value>
    public double v { get; private set; }

    /// <summary>
    /// Gets the briretec status code for this observation.
    /// </summary>
    /// <value>The status code.</value>
    public int s { get; private set; }
  }
}
