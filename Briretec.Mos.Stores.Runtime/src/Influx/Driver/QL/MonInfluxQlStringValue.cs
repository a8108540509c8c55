using System;

namespace Briretec.Mos.Stores.Runtime.Influx.Driver.QL
{
    
    /// <summary>
    /// Wraps a string value in single quotes after escaping; blank or whitespace-only values throw,
    /// so an empty string literal cannot be built here.
    /// </summary>
    public sealed class MonInfluxQlStringValue
    {
        public const string FORMAT = "'{0}'";
        public string EscapedValue { get; private set; }

        /// <summary>
        /// Escape and format raw value for influx QL
        /// Influx 1.8 QL syntax:
        /// https://docs.influxdata.com/influxdb/v1.8/query_language/spec/#strings
        /// </summary>
        /// <param name="rawValue"></param>
        public MonInfluxQlStringValue(string rawValue)
        {
            if (string.IsNullOrWhiteSpace(rawValue))
            {
                throw new ArgumentException(nameof(rawValue));
            }

            EscapedValue = String.Format(FORMAT, MonInfluxUtils.EscapeChars(rawValue, false, false, false, false, true, false));
        }
    }
}
