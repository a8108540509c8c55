using System.Collections.Generic;
using System.Collections.Immutable;

namespace Briretec.Mos.License
{
   /// <summary>
   /// The licensed features by the key the code uses (a device's or store's FeatureBase, or the
   /// feature a script member names), with the names shown to the user.
   /// </summary>
   public static class MonFeatures
   {
      public const string Expressions = "exprs";
      public const string HistoricalData = "hist-data";

      /// <summary>
      /// The full name of each feature.
      /// </summary>
      public static readonly IReadOnlyDictionary<string, string> Features = new Dictionary<string, string>
      {
         { "modbus", MonProducts.PRODUCT_MODBUS_CONNECTIVITY },
         { "s7", MonProducts.PRODUCT_SIEMENS_CONNECTIVITY },
         { "iec104-cli", "IEC 60870-5-104 Connectivity" },
         { "opcua-cli", "OPC UA Client Connectivity" },
         { "snmp", "SNMP Connectivity" },
         { "pgsql", "PostgreSQL Connectivity" },
         { "influx", "InfluxDB Connectivity" },
         { "rest-conn", "REST Connector" },
         { "influx-conn", "InfluxDB Connector" },
         { "sql-conn", "SQL Connector" },
         { HistoricalData, "Historical Data" },
         { Expressions, "Expressions" },
         { "scripts", "Scripts" },
         { "adv-feat", "Advanced Features" }
      }.ToImmutableDictionary();

      /// <summary>
      /// The description of a constraint of a feature, by feature and rule key, for the messages
      /// that tell which constraint started the demo.
      /// </summary>
      public static readonly IReadOnlyDictionary<(string, string), string> FeatureDetails = new Dictionary<(string, string), string>
      {
         { ("adv-feat", MonFeatureRules.TagsKey), "Number of tags" },
         { ("adv-feat", "Advanced-Config"), "Advanced configuration from scripts" },
         { ("scripts", "Arrays"), "Arrays in scripts" },
         { ("scripts", "Sequences"), "Sequences in scripts" },
         { ("scripts", "ODBC-IO-Process"), "ODBC, files, folders and processes in scripts" },
         { (Expressions, MonFeatureRules.ExpressionsKey), "Number of expressions" },
         { (HistoricalData, MonFeatureRules.TimeSeriesKey), "Number of time series" },
         { (HistoricalData, "HA-Read"), "Reading of historical data" }
      }.ToImmutableDictionary();
   }
}
