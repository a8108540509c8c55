/*
 * Holds string constants naming categories and, under the SUBCAT_ prefix and a few mixed-case
 * names, subcategories. Each is a C# const, so its value is copied into every assembly compiled
 * against it, and a changed value reaches those assemblies only once they are rebuilt.
 */
namespace Briretec.Mos.Core.Metadata
{
    public class MonCategories
    {
        public const string GENERAL = "General";
        public const string ADVANCED = "Advanced";
        public const string MISC = "Misc";
        public const string PERMISSIONS = "Permissions";
        public const string DEADBAND = "Deadband";
        public const string SAMPLING = "Sampling";
        public const string CODE = "Code";
        public const string MODULES = "Modules";
        public const string TRIGGERS = "Triggers";
        public const string METHOD = "Method";
        /// <summary>
        /// Values are display-style text with spaces and mixed case, for example "Input Arguments",
        /// so code using them as keys has to match the exact text, spaces included.
        /// </summary>
        public const string INPUT_ARGUMENTS = "Input Arguments";
        public const string OUTPUT_ARGUMENTS = "Output Arguments";
        /// <summary>
        /// The constant name and its text differ: the value is "Message", not "Store Message", so
        /// anything matching on text must use "Message".
        /// </summary>
        public const string STORE_MESSAGE = "Message";
        public const string DATA = "Data";
        public const string BLOCKS = "Blocks";
        public const string ADDRESS_SETTINGS = "Address Settings";
        public const string SERVICES = "Services";
        /// <summary>
        /// SSL and SUBCAT_SSL share the text "SSL", so comparing values cannot tell the category
        /// from the subcategory. SUBSCRIPTION and SUBCAT_SUBSCRIPTION likewise share
        /// "Subscription".
        /// </summary>
        public const string SSL = "SSL";
        public const string SERVER_CERTIFICATES = "Server Certificates";
        public const string SUBSCRIPTION = "Subscription";
        public const string DEVICES = "Devices";
        public const string TAGS = "Tags";
        public const string TIME_SERIES = "Time Series";
        public const string OPC_UA = "OPC UA";
        public const string STORES = "Stores";
        public const string SCRIPTS = "Scripts";
        public const string STARTUP_SETTINGS = "Startup Settings";
        public const string UA_TCP_ENDPOINT = "UA TCP Endpoint";
        public const string ALIASES = "Aliases";
        public const string CLIENT_CERTIFICATES = "Client Certificates";
        public const string OTHER = "Other";
        public const string TEST = "Test";
        public const string SECURITY = "Security";
        public const string PERFORMANCE = "Performance";
        public const string BACKLOG = "Backlog";
        public const string SYNTAX = "Syntax";

        public const string QUERY_TEMPLATE = "Query Template";
        public const string BODY_TEMPLATE = "Body Template";

        public const string SUBCAT_MAIN = "Main";
        public const string SUBCAT_TIMING = "Timing";
        public const string SUBCAT_CREDENTIALS = "Credentials";
        public const string SUBCAT_SSL = "SSL";
        public const string SUBCAT_THROUGHPUT = "Throughput";
        public const string SUBCAT_METADATA = "Metadata";
        public const string SUBCAT_DDL = "DDL";
        public const string SUBCAT_CYCLE_SETTINGS = "Cycle Settings";
        public const string SUBCAT_ENCODING = "Encoding";
        public const string SUBCAT_FUNCTION = "Function";
        public const string SUBCAT_LINK = "Link";
        /// <summary>
        /// The text is "Initialize", not a form that follows the constant name
        /// SUBCAT_INITIALIZATION.
        /// </summary>
        public const string SUBCAT_INITIALIZATION = "Initialize";
        public const string SUBCAT_PERIODIC = "Periodic";

        public const string SUBCAT_SESSION = "Session";
        public const string SUBCAT_MONITORED_ITEMS = "Monitored Items";
        public const string SUBCAT_SUBSCRIPTION = "Subscription";
        public const string SUBCAT_TRANSPORT_QUOTAS = "Transport Quotas";
        public const string SUBCAT_HISTORICAL_ACCESS = "Historical Access";
        public const string SUBCAT_BROWSING = "Browsing";
        public const string SUBCAT_CONFIGURATION_ACCESS = "Configuration Access";
        public const string SUBCAT_TRANSFORM = "Transform";
        public const string SUBCAT_PARAMETERS = "Parameters";
        /// <summary>
        /// From here on the names switch to mixed case without the SUBCAT_ prefix, though they sit
        /// in the subcategory group. Only the value text, such as "Read / Write", matters when
        /// values are compared.
        /// </summary>
        public const string SubCategoryXPath = "XPath";
        public const string Mapping = "Mapping";
        public const string Csv = "CSV";
        public const string MessageData = "Message Data";
        public const string SubCategoryReadWrite = "Read / Write";

        /// <summary>
        /// A lone asterisk, distinct from every other value in the class, all of which contain
        /// letters.
        /// </summary>
        public const string SPECIAL = "*";
    }
}
