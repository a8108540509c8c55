using System.Collections.Generic;
using Briretec.Mos.Core.Metadata;
namespace Briretec.Mos.Stores.Metadata
{
   /// <summary>
   /// Metadata for MonObject and children.
   /// </summary>
   public static class MonConnectorMetadata
   {
      #region MonObject proposals

      /// <summary>
      /// Dictionary of proposed properties for MonPathAddress object.
      /// </summary>
      public static readonly Dictionary<string, MonObjectPropertyMetadata> PathAddressProperties = new Dictionary<string, MonObjectPropertyMetadata>
      {
         { "Path", new MonObjectPropertyMetadata(true) },
         { "ValuePath", new MonObjectPropertyMetadata(true) },
         { "StatusPath", new MonObjectPropertyMetadata(true) },
         { "TimestampPath", new MonObjectPropertyMetadata(true) },
         { "DataType", new MonObjectPropertyMetadata(true) },
         { "Qualifier", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Optional) },
      };

      /// <summary>
      /// Ordered list of proposed properties for MonPathAddress object.
      /// </summary>
      public static readonly List<string> PathAddressPropertiesOrder = new List<string>
      {
         "Path", "ValuePath", "StatusPath", "TimestampPath", "DataType", "Qualifier",
      };

      /// <summary>
      /// Dictionary of proposed properties for MonVariableAddress object.
      /// </summary>
      public static readonly Dictionary<string, MonObjectPropertyMetadata> VariableAddressProperties = new Dictionary<string, MonObjectPropertyMetadata>
      {
         { "Ident", new MonObjectPropertyMetadata(true) },
         { "DataType", new MonObjectPropertyMetadata(true) },
         { "Qualifier", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Optional) },
      };

      /// <summary>
      /// Order of proposed properties for MonVariableAddress object.
      /// </summary>
      public static readonly List<string> VariableAddressPropertiesOrder = new List<string>
      {
         "Ident", "DataType", "Qualifier",
      };

      /// <summary>
      /// Dictionary of proposed properties for MonAbstractRequest object.
      /// </summary>
      public static readonly Dictionary<string, MonObjectPropertyMetadata> AbstractRequestProperties = new Dictionary<string, MonObjectPropertyMetadata>
      {
         { "Priority", new MonObjectPropertyMetadata(true) },
         { "WritesPerOneLoop", new MonObjectPropertyMetadata(true) },
         { "StatusUsage", new MonObjectPropertyMetadata(true) },
         { "StatusName", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) { Alias = "Status Column" } },
         { "TimestampUsage", new MonObjectPropertyMetadata(true) },
         { "TimestampName", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) { Alias = "Timestamp Column" } },
         { "TimestampTimeZone", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Optional) },
         { "TimestampOptions",new MonObjectPropertyMetadata(true) },
      };

      /// <summary>
      /// Dictionary of proposed properties for MonSqlRequest object.
      /// </summary>
      public static readonly Dictionary<string, MonObjectPropertyMetadata> SqlRequestProperties = new Dictionary<string, MonObjectPropertyMetadata>
      {
         { "Schema", new MonObjectPropertyMetadata(true) },
         { "TableName", new MonObjectPropertyMetadata(true) },
         { "Limit", new MonObjectPropertyMetadata(true) },
         { "SortOrder", new MonObjectPropertyMetadata(true) },
         { "WriteMethod", new MonObjectPropertyMetadata(false) },
      };

      /// <summary>
      /// Dictionary of proposed properties for MonTimeStampedSql object.
      /// </summary>
      public static readonly Dictionary<string, MonObjectPropertyMetadata> TimeStampedSqlProperties = new Dictionary<string, MonObjectPropertyMetadata>
      {
      };

      /// <summary>
      /// Dictionary of proposed properties for MonCustomRequest object.
      /// </summary>
      public static readonly Dictionary<string, MonObjectPropertyMetadata> CustomRequestProperties = new Dictionary<string, MonObjectPropertyMetadata>
      {
         { "Template", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Optional) },
      };

      /// <summary>
      /// Dictionary of proposed properties for MonDbChannel object.
      /// </summary>
      public static readonly Dictionary<string, MonObjectPropertyMetadata> DbChannelProperties = new Dictionary<string, MonObjectPropertyMetadata>
      {
         { "Database", new MonObjectPropertyMetadata(true) },
         { "ConnectionString", new MonObjectPropertyMetadata(true) },
         { "ConnectionTimeout", new MonObjectPropertyMetadata(true) },
         { "ItemsPerRequest", new MonObjectPropertyMetadata(false) },
         { "ItemsPerWrite", new MonObjectPropertyMetadata(false) },
         { "WritesPerOneLoop", new MonObjectPropertyMetadata(false) },
         { "ActionAfterCommLost", new MonObjectPropertyMetadata(false) },
         { "WriteMode", new MonObjectPropertyMetadata(false) },
         { "PollingMode", new MonObjectPropertyMetadata(false) },
         { "InterRequestDelay", new MonObjectPropertyMetadata(false) },
         { "RequestTimeout", new MonObjectPropertyMetadata(false) },
      };

      /// <summary>
      /// Dictionary of proposed properties for MonRestChannel object.
      /// </summary>
      public static readonly Dictionary<string, MonObjectPropertyMetadata> RestChannelProperties = new Dictionary<string, MonObjectPropertyMetadata>
      {
         { "OperationMode", new MonObjectPropertyMetadata(false) },
         { "WritesPerOneLoop", new MonObjectPropertyMetadata(false) },
         { "Headers", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Optional) { HasRuntime = false } },
         { "ItemsPerRequest", new MonObjectPropertyMetadata(false) },
         { "ItemsPerWrite", new MonObjectPropertyMetadata(false) },
         { "ActionAfterCommLost", new MonObjectPropertyMetadata(false) },
         { "WriteMode", new MonObjectPropertyMetadata(false) },
         { "PollingMode", new MonObjectPropertyMetadata(false) },
         { "InterRequestDelay", new MonObjectPropertyMetadata(false) },
         { "RequestTimeout", new MonObjectPropertyMetadata(false) },
         { "UseCredentials", new MonObjectPropertyMetadata(false) },
         { "Username", new MonObjectPropertyMetadata(false) },
         { "Password", new MonObjectPropertyMetadata(false) },
      };

      /// <summary>
      /// Order of proposed properties for MonChannel object.
      /// </summary>
      public static readonly List<string> ChannelPropertiesOrder = new List<string>
      {
         "ID","Enabled","Host","Port","OperationMode","Database","ConnectionString","UseCredentials","Username","Password","UseSsl","SslVerificationMode",
         "CustomCaCertificate","ConnectionTimeout","Headers","StartIdentQuote","EndIdentQuote","TextQuote","DateTimeFormat","LimitClauseFormat","LimitClauseLocation",
         "WritesPerOneLoop", "ActionAfterCommLost","WriteMode","InterRequestDelay","ItemsPerRequest","ItemsPerWrite","RequestTimeout","PollingMode"
      };

      #endregion

      #region MonDbChannel stores

      /// <summary>
      /// Dictionary of proposed properties for MonPostgresChannel object.
      /// </summary>
      public static readonly Dictionary<string, MonObjectPropertyMetadata> PostgresChannelProperties = new Dictionary<string, MonObjectPropertyMetadata>
      {
         { "UseCredentials", new MonObjectPropertyMetadata(false) },
      };

      /// <summary>
      /// Dictionary of proposed properties for MonInflux2XChannel object.
      /// </summary>
      public static readonly Dictionary<string, MonObjectPropertyMetadata> Influx2XChannelProperties = new Dictionary<string, MonObjectPropertyMetadata>
      {
         { "Database", new MonObjectPropertyMetadata(true) { Alias = "Org" } },
         { "Password", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Optional) { Alias = "Auth Token" } },
         { "UseCredentials", new MonObjectPropertyMetadata(false) },
         { "Username", new MonObjectPropertyMetadata(false) },
         { "ConnectionString", new MonObjectPropertyMetadata(false) },
         { "ConnectionTimeout", new MonObjectPropertyMetadata(false) },
      };

      /// <summary>
      /// Dictionary of proposed properties for MonOdbcChannel object.
      /// </summary>
      public static readonly Dictionary<string, MonObjectPropertyMetadata> OdbcChannelProperties = new Dictionary<string, MonObjectPropertyMetadata>
      {
         { "StartIdentQuote", new MonObjectPropertyMetadata(true) },
         { "EndIdentQuote", new MonObjectPropertyMetadata(true) },
         { "TextQuote", new MonObjectPropertyMetadata(true) },
         { "DateTimeFormat", new MonObjectPropertyMetadata(true) },
         { "LimitClauseFormat", new MonObjectPropertyMetadata(true) },
         { "LimitClauseLocation", new MonObjectPropertyMetadata(true) },
         { "Host", new MonObjectPropertyMetadata(false) },
         { "Port", new MonObjectPropertyMetadata(false) },
         { "Database", new MonObjectPropertyMetadata(false) },
         { "UseCredentials", new MonObjectPropertyMetadata(false) },
         { "Username", new MonObjectPropertyMetadata(false) },
         { "Password", new MonObjectPropertyMetadata(false) },
         { "UseSsl", new MonObjectPropertyMetadata(false) },
         { "SslVerificationMode", new MonObjectPropertyMetadata(false) },
         { "CustomCaCertificate", new MonObjectPropertyMetadata(false) },
      };

      #endregion

      /// <summary>
      /// Dictionary of proposed properties for MonRestHeader object.
      /// </summary>
      public static readonly Dictionary<string, MonObjectPropertyMetadata> RestHeaderProperties = new Dictionary<string, MonObjectPropertyMetadata>
      {
         { "ID", new MonObjectPropertyMetadata(false) },
         { "Header", new MonObjectPropertyMetadata(true) },
         { "Text", new MonObjectPropertyMetadata(true) },
      };

      /// <summary>
      /// Order of proposed properties for MonRestHeader object.
      /// </summary>
      public static readonly List<string> RestHeaderPropertiesOrder = new List<string>
      {
         "ID", "Header", "Text",
      };

      #region MonRequest improvements

      /// <summary>
      /// Dictionary of proposed properties for MonImplRequest object.
      /// </summary>
      public static readonly Dictionary<string, MonObjectPropertyMetadata> ImplRequestProperties = new Dictionary<string, MonObjectPropertyMetadata>
      {
      };

      /// <summary>
      /// Dictionary of proposed properties for MonPostgres object.
      /// </summary>
      public static readonly Dictionary<string, MonObjectPropertyMetadata> PostgresProperties = new Dictionary<string, MonObjectPropertyMetadata>
      {
         { "TimestampOptions", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Optional) },
      };

      /// <summary>
      /// Dictionary of proposed properties for MonInflux2X object.
      /// </summary>
      public static readonly Dictionary<string, MonObjectPropertyMetadata> Influx2XProperties = new Dictionary<string, MonObjectPropertyMetadata>
      {
         { "Schema", new MonObjectPropertyMetadata(true) { Alias = "Bucket" } },
         { "TableName", new MonObjectPropertyMetadata(true) { Alias = "Measurement" } },
         { "TimestampName", new MonObjectPropertyMetadata(false) { Alias = "Timestamp Column" } },
         { "TimestampTimeZone", new MonObjectPropertyMetadata(false) },
         { "TimestampOptions",new MonObjectPropertyMetadata(false) },
      };

      /// <summary>
      /// Dictionary of proposed properties for MonOdbc object.
      /// </summary>
      public static readonly Dictionary<string, MonObjectPropertyMetadata> OdbcProperties = new Dictionary<string, MonObjectPropertyMetadata>
      {
         { "TimestampOptions", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Optional) },
      };

      /// <summary>
      /// Dictionary of proposed properties for MonRestRequest object.
      /// </summary>
      public static readonly Dictionary<string, MonObjectPropertyMetadata> RestRequestProperties = new Dictionary<string, MonObjectPropertyMetadata>
      {
         { "Endpoint", new MonObjectPropertyMetadata(true) },
         { "HttpMethod", new MonObjectPropertyMetadata(true) },
         { "StatusUsage", new MonObjectPropertyMetadata(true) },
         { "StatusName", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) { Alias = "Status Column" } },
         { "TimestampUsage", new MonObjectPropertyMetadata(true) },
         { "TimestampName", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) { Alias = "Timestamp Column" } },
         { "TimestampTimeZone", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Optional) },
         { "TimestampOptions",new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Optional) },
         { "NsTable", new MonObjectPropertyMetadata(true) },
         { "WritesPerOneLoop",new MonObjectPropertyMetadata(false) },
         { "Parameters", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Optional) { HasRuntime = false } },
         { "Template", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Optional) },
         { "ItemsPerRequest", new MonObjectPropertyMetadata(false) },
         { "ItemsPerWrite", new MonObjectPropertyMetadata(false) },
         { "WriteMode", new MonObjectPropertyMetadata(false) },
      };

      /// <summary>
      /// Order of proposed properties for MonImplRequest object.
      /// </summary>
      public static readonly List<string> ImplRequestPropertiesOrder = new List<string>
      {
         "ID","Enabled","Schema","TableName","Endpoint","HttpMethod","Limit","SortOrder", "ItemsPerRequest", "ItemsPerWrite",
         "Priority","WriteMethod","StatusUsage","StatusName","TimestampUsage", "TimestampName","TimestampTimeZone","TimestampOptions",
         "PollingMode", "WritesPerOneLoop","WriteMode","InterRequestDelay", "RequestTimeout","NsTable","Parameters",
         "Template", "ActionAfterCommLost"
      };

      #endregion

      #region MonRestRequest metadata

      /// <summary>
      /// Dictionary of proposed properties for MonRestParameter object.
      /// </summary>
      public static readonly Dictionary<string, MonObjectPropertyMetadata> RestParameterProperties = new Dictionary<string, MonObjectPropertyMetadata>
      {
         { "ID", new MonObjectPropertyMetadata(false) },
         { "Name", new MonObjectPropertyMetadata(true) },
         { "Value", new MonObjectPropertyMetadata(true) },
         { "Kind", new MonObjectPropertyMetadata(true) },
      };

      /// <summary>
      /// Order of proposed properties for MonRestParameter object.
      /// </summary>
      public static readonly List<string> RestParameterPropertiesOrder = new List<string>
      {
         "ID", "Name", "Value", "Kind",
      };

      /// <summary>
      /// Dictionary of proposed properties for MonNamespaceTableItem object.
      /// </summary>
      public static readonly Dictionary<string, MonObjectPropertyMetadata> NsTableItemProperties = new Dictionary<string, MonObjectPropertyMetadata>
      {
         { "ID", new MonObjectPropertyMetadata(false) },
         { "Prefix", new MonObjectPropertyMetadata(true) },
         { "Uri", new MonObjectPropertyMetadata(true) },
      };

      /// <summary>
      /// Order of proposed properties for MonNamespaceTableItem object.
      /// </summary>
      public static readonly List<string> NsTableItemOrder = new List<string>
      {
         "ID", "Prefix", "Uri"
      };
      #endregion

   }
}
