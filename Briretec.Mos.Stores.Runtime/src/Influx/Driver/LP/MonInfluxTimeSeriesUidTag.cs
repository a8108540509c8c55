namespace Briretec.Mos.Stores.Runtime.Influx.Driver.LP
{
    /// <summary>
    /// The tag of the uid of the time series.
    /// </summary>
    public sealed class MonInfluxTimeSeriesUidTag : MonInfluxLpTag
    {
        public const string TIME_SERIES_UID_TAG = "tsuid";

        public MonInfluxTimeSeriesUidTag(string timeSeriesUid) : base(TIME_SERIES_UID_TAG, timeSeriesUid)
        {
        }
    }
}
