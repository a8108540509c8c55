namespace Briretec.Mos.Stores.Runtime.Common.History
{
	/// <summary>
	///     Provides useful constants for SQL-type connectors.
	/// </summary>
	public static class MonStandardSqlUtils
	{
		#region MetaTable

		/// <summary>
		///     The table name postfix for metadata tables.
		/// </summary>
		public const string METATABLE_POSTFIX = "_metadata";

		/// <summary>
		///     The tag set column name.
		/// </summary>
		public const string METATABLE_TAG_SET_COLUMN = "tag_set";

		/// <summary>
		///     The tag set ID column name.
		/// </summary>
		public const string METATABLE_TAG_SET_ID_COLUMN = "tag_set_id";

		/// <summary>
		///     The server uid column name.
		/// </summary>
		public const string METATABLE_SERVER_UID_COLUMN = "server_uid";

		/// <summary>
		///     The store uid column name.
		/// </summary>
		public const string METATABLE_STORE_UID_COLUMN = "store_uid";

		/// <summary>
		///     The time series data set uid column name.
		/// </summary>
		public const string METATABLE_TS_UID_COLUMN = "ts_uid";

		/// <summary>
		///     The path column name.
		/// </summary>
		public const string METATABLE_TS_PATH_COLUMN = "ts_path";

		/// <summary>
		///     The comment column name.
		/// </summary>
		public const string METATABLE_TS_COMMENT_COLUMN = "ts_comment";

		/// <summary>
		///     The tag set XML column name.
		/// </summary>
		public const string METATABLE_TAG_SET_XML_COLUMN = "tag_set_xml";

		/// <summary>
		///     The tag set hash column name.
		/// </summary>
		public const string METATABLE_TAG_SET_HASH_COLUMN = "tag_set_hash";

		/// <summary>
		///     The path hash column name.
		/// </summary>
		public const string METATABLE_TS_PATH_HASH_COLUMN = "ts_path_hash";

		/// <summary>
		///     The extra information column name.
		/// </summary>
		public const string METATABLE_EXTRA_INFO_COLUMN = "extra_info";

		/// <summary>
		///     The extra information hash column name.
		/// </summary>
		public const string METATABLE_EXTRA_INFO_HASH_COLUMN = "extra_info_hash";

		/// <summary>
		///     The extra information XML column name.
		/// </summary>
		public const string METATABLE_EXTRA_INFO_XML_COLUMN = "extra_info_xml";

		#endregion

		#region DataTable

		/// <summary>
		///     The table name postfix for historical data tables.
		/// </summary>
		public const string DATATABLE_POSTFIX = "_data";

		/// <summary>
		///     The column name containing the sample time.
		/// </summary>
		public const string DATATABLE_SAMPLE_TIME_COLUMN = "sample_time";

		/// <summary>
		///     The column name containing the reference to the tag set ID.
		/// </summary>
		public const string DATATABLE_TAG_ID_COLUMN = "tag_id";

		/// <summary>
		///     The column name containing the sample value data.
		/// </summary>
		public const string DATATABLE_SAMPLE_VALUE_COLUMN = "sample_value";

		/// <summary>
		///     The column name containing the sample status value.
		/// </summary>
		public const string DATATABLE_SAMPLE_STATUS_COLUMN = "sample_status";

		#endregion

		#region Xml

		/// <summary>
		///     The root dataset node name used when deserializing tag set XML.
		/// </summary>
		public const string XML_TAGSET_ROOT_NAME = "Tagset";

		#endregion
	}
}
