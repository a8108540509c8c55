/*
 * Fixed capability answers for Postgres connectors, returned as a shared instance by Find: named
 * parameters with an @ prefix, array support, every value type and five timestamp options.
 */
using Briretec.Mos.Core.Runtime.History;
using Briretec.Mos.Stores.DataConnectors.Addresses;

namespace Briretec.Mos.Stores.DataConnectors
{
    public class MonPostgresCapability : MonConnectorCapabilities
    {
        public MonPostgresCapability()
        {
        }

        public override bool IsArraySupported => true;

        public override bool CanRenderArray => true;
        public override bool CanBeParametrized => true;
        public override bool UseNamedParameter => true;
        public override int MaxParameterCount => 32767;
        public override string ParameterPrefix => "@";
        public override string ShortName => "postgres";
        public override bool HasSchema => true;

        /// <summary>
        /// Placeholder query that MonCustomSqlRequester wraps into the default template for new
        /// Postgres requesters.
        /// </summary>
        public override string DefaultQueryText => @"select * from some_schema.some_table limit 1000";

        public override MonConnectorType ConnectorType => MonConnectorType.Postgres;

        /// <summary>
        /// Returns the shared ValueTypes array itself on every call, so a caller that modifies it
        /// changes what every reader of ValueTypes sees.
        /// </summary>
        public override MonExpressionValueType[] SupportedColumnTypes => ValueTypes;

        public override MonHistorianCapabilities Historian => MonHistorianCapabilities.DbConnector;

        public override MonTimestampOptions[] AllowedTimestampOptions { get; } = new[]
        {
            MonTimestampOptions.None, MonTimestampOptions.UnixSeconds, MonTimestampOptions.UnixMilliseconds, MonTimestampOptions.Timestamp, MonTimestampOptions.Rfc3339
        };

        /// <summary>
        /// Timestamp is allowed as an address qualifier here, where Influx allows Tag.
        /// </summary>
        public override MonConnectorAddressQualifier[] AllowedAddressQualifiers { get; } = new[]
            {MonConnectorAddressQualifier.Unspecified, MonConnectorAddressQualifier.Timestamp};

        public override MonInsertMode[] SupportedInsertModes { get; } =
        {
            MonInsertMode.MultiStatements, MonInsertMode.MultiValues,
        };
    }
}
