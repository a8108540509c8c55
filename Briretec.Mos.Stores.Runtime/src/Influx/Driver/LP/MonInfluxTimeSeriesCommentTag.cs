namespace Briretec.Mos.Stores.Runtime.Influx.Driver.LP
{
    /// <summary>
    /// The tag of the comment of the time series.
    /// </summary>
    public sealed class MonInfluxTimeSeriesCommentTag : MonInfluxLpTag
    {
        public const string TIME_SERIES_COMMENT_TAG = "tscmt";

        public MonInfluxTimeSeriesCommentTag(string comment) : base(TIME_SERIES_COMMENT_TAG, comment)
        {
        }
    }
}
