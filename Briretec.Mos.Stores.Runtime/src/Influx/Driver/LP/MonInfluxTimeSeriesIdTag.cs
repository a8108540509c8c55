namespace Briretec.Mos.Stores.Runtime.Influx.Driver.LP
{
    /// <summary>
    /// The tag that identifies a time series: its hash, path or custom key.
    /// </summary>
    public sealed class MonInfluxTimeSeriesIdTag : MonInfluxLpTag
    {
        public const string TIME_SERIES_ID_TAG = "tsid";

        public MonInfluxTimeSeriesIdTag(string id) : base(TIME_SERIES_ID_TAG, id)
        {
        }
    }
}
