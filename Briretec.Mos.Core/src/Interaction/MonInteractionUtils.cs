/*
 * Shared constants for HTTP interaction: the default port, header names and values, URL formats
 * and the action names that end each URL path.
 */
using Briretec.Common.Utils;
using Briretec.Mos.Core.Runtime;

namespace Briretec.Mos.Core.Interaction
{
	public class MonInteractionUtils
	{
		public const int DEFAULT_PORT = 9881;

		public const string GET_METHOD = "GET";
		public const string HTTP_METHOD = "POST";
		public const string AUTH_HEADER = "Authorization";
		public const string AUTH_VALUE = "Basic ";
		/// <summary>
		/// Filled with the Basic scheme's credential token to form the value sent under
		/// AUTH_HEADER.
		/// </summary>
		public const string AUTH_VALUE_FORMAT = "Basic {0}";
		public const string ACCEPT_ENCODING_HEADER = "Accept-Encoding";
		public const string ACCEPT_ENCODING_VAL_GZIP = "gzip";
		public const string REFERER_HEADER = "Referer";
		public const string CONTENT_TYPE_HEADER = "content-type";
		public const string JSON_CONTENT_TYPE = "application/json";
		public const string CONTROLLER_NAME = "api";
		public const string URL_FORMAT = "https://{0}:{1}";
		/// <summary>
		/// Extends URL_FORMAT with the CONTROLLER_NAME segment and an action. The placeholders are
		/// host, port and one of the action names below, so DEFAULT_PORT with GET_STATUS_ACTION
		/// gives a URL ending in :9881/api/getstatus.
		/// </summary>
		public const string URL_ACTION_FORMAT = "https://{0}:{1}/api/{2}";
		public const string USER_AGENT_HEADER = "User-Agent";
		public const string USER_AGENT_VERSION_DELIMITER = "/";
		public const string RESPONSE_DETAILS_DELIMITER = ":";
		public const string RETRY_AFTER_HEADER = "Retry-After";
		/// <summary>
		/// RETRY_AFTER_MIN_SECONDS counts seconds, while DEFAULT_RETRY_AFTER_MILLIS counts
		/// milliseconds.
		/// </summary>
		public const int RETRY_AFTER_MIN_SECONDS = 1;
		public const int DEFAULT_RETRY_AFTER_MILLIS = 300;

		/// <summary>
		/// Built from the branding's user agent when the type is initialized, so it cannot be
		/// const; {0} takes the version after the delimiter.
		/// </summary>
		public static readonly string USER_AGENT_VALUE_FORMAT = MonBranding.Current.HttpUserAgent + USER_AGENT_VERSION_DELIMITER + "{0}";

		public const string GET_DATA_ACTION = "getdata";
		public const string GET_CHANGE_LOG_ACTION = "getchangelog";
		public const string GET_EVENT_LOG_ACTION = "geteventlog";
		public const string UPDATE_DATA_ACTION = "updatedata";
		public const string TEST_ACTION = "test";
		public const string LOAD_CONFIGURATION_ACTION = "loadconfig";
		public const string GET_RUNTIME_INFO_ACTION = "getruntimeinfo";
		public const string UPLOAD_LICENSE_ACTION = "uploadlicense";
		public const string GET_CONFIG_ACTION = "getconfig";
		public const string UPLOAD_CONFIG_ACTION = "uploadconfig";
		public const string RESTART_ACTION = "restart";
		public const string READ_VALUE_ACTION = "readvalue";
		public const string WRITE_VALUE_ACTION = "writevalue";
		public const string GET_STATUS_ACTION = "getstatus";
		public const string GET_SYSTEMINFO_ACTION = "getsysteminfo";
		public const string CHECK_TASK_RESULT = "checktaskresult";
	}
}
