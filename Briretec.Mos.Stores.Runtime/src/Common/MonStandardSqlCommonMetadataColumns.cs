namespace Briretec.Mos.Stores.Runtime.Common
{
    /// <summary>
    /// Column names of the metadata table of a standard SQL store.
    /// </summary>
    public static class MonStandardSqlCommonMetadataColumns
    {
        public const string TAG_SET = "tag_set";
        public const string TAG_SET_XML = "tag_set_xml";
        public const string TAG_SET_HASH = "tag_set_hash";
        public const string TAG_SET_ID = "tag_set_id";
        public const string SERVER_UID = "server_uid";
        public const string STORE_UID = "store_uid";
        public const string TS_UID = "ts_uid";
        public const string TS_PATH = "ts_path";
        public const string TS_PATH_HASH = "ts_path_hash";
        public const string TS_COMMENT = "ts_comment";
        public const string EXTRA_INFO = "extra_info";
        public const string EXTRA_INFO_XML = "extra_info_xml";
        public const string EXTRA_INFO_HASH = "extra_info_hash";
    }
}
