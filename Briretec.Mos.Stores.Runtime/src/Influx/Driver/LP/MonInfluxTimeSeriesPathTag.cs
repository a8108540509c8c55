namespace Briretec.Mos.Stores.Runtime.Influx.Driver.LP
{
    /// <summary>
    /// The tag of the path of the time series.
    /// </summary>
    public sealed class MonInfluxTimeSeriesPathTag : MonInfluxLpTag
    {
        public const string TIME_SERIES_PATH_TAG = "tspath";

        public MonInfluxTimeSeriesPathTag(string path) : base(TIME_SERIES_PATH_TAG, path)
        {
        }
    }
}
