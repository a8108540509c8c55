/*
 * Fixed capability answers for Influx 2.x connectors, returned as a shared instance by
 * MonConnectorCapabilities.Find for that type.
 */
using Briretec.Mos.Core.Runtime.History;
using Briretec.Mos.Stores.DataConnectors.Addresses;

namespace Briretec.Mos.Stores.DataConnectors
{
    public class MonInflux2XCapabilities : MonConnectorCapabilities
    {
        public override bool IsArraySupported => false;

        public override bool CanRenderArray => true;
        public override bool CanBeParametrized => false;
        public override bool UseNamedParameter => true;
        public override int MaxParameterCount => -1;
        public override string ParameterPrefix => "params.";
        public override string ShortName => "influx2x";
        public override bool HasSchema => true;

        /// <summary>
        /// Placeholder Flux query. MonCustomSqlRequester wraps it into the default template for new
        /// Influx requesters, so the bucket and measurement names have to be edited before the
        /// query is useful.
        /// </summary>
        public override string DefaultQueryText => @"from(bucket: ""some_bucket"")
        |> range(start: 0, stop: 99999999999)
        |> filter(fn: (r) => r._measurement == ""some_measurement"")
        |> limit(n:1000)";

        public override MonConnectorType ConnectorType => MonConnectorType.Influx2X;
        public override MonHistorianCapabilities Historian => MonHistorianCapabilities.DbConnector;

        /// <summary>
        /// Only String columns are listed, unlike Postgres, which accepts every value type.
        /// </summary>
        public override MonExpressionValueType[] SupportedColumnTypes { get; } = new[]
            {MonExpressionValueType.String,};

        /// <summary>
        /// UnixMilliseconds is the single timestamp option offered, whereas Postgres offers five.
        /// </summary>
        public override MonTimestampOptions[] AllowedTimestampOptions { get; } = new[]
        {
            MonTimestampOptions.UnixMilliseconds
        };

        /// <summary>
        /// Tag is allowed as a qualifier here, where Postgres allows Timestamp instead.
        /// </summary>
        public override MonConnectorAddressQualifier[] AllowedAddressQualifiers { get; } = new[]
            {MonConnectorAddressQualifier.Unspecified, MonConnectorAddressQualifier.Tag};

        public override MonInsertMode[] SupportedInsertModes { get; } =
        {
            MonInsertMode.MultiStatements,                        
            MonInsertMode.MultiValues,                        
        };
 
    }
}
