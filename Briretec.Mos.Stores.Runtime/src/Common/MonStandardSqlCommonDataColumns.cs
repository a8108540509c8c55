namespace Briretec.Mos.Stores.Runtime.Common
{
    /// <summary>
    /// Column names of the data table of a standard SQL store.
    /// </summary>
    public static class MonStandardSqlCommonDataColumns
    {
        public const string SAMPLE_TIME = "sample_time";
        public const string TAG_ID = "tag_id";
        public const string SAMPLE_VALUE = "sample_value";
        public const string SAMPLE_STATUS = "sample_status";
    }
}
