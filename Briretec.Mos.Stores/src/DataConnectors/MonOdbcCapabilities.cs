/*
 * Describes what the ODBC connector supports. Queries use positional "?" parameters rather than
 * named ones. Only multi-value inserts are offered. It supports five timestamp options, including
 * None. Arrays are not supported as values but can still be rendered.
 */
using Briretec.Mos.Core.Runtime.History;
using Briretec.Mos.Stores.DataConnectors.Addresses;

namespace Briretec.Mos.Stores.DataConnectors
{
	public class MonOdbcCapabilities : MonConnectorCapabilities
	{
		public override bool IsArraySupported => false;

		public override bool CanRenderArray => true;

		public override bool CanBeParametrized => true;

		public override bool UseNamedParameter => false;

		/// <summary>
		/// Returns -1 as the parameter limit, the same value the REST capability uses.
		/// </summary>
		public override int MaxParameterCount => -1;

		public override string ParameterPrefix => "?";

		public override string ShortName => "odbc";

		public override bool HasSchema => false;

		/// <summary>
		/// A sample query that uses the "top n" form, matching the default limit location of
		/// MonMutableSyntaxOptions.
		/// </summary>
		public override string DefaultQueryText => "select top 1000 * from some_table";

		public override MonConnectorType ConnectorType => MonConnectorType.Odbc;

		public override MonExpressionValueType[] SupportedColumnTypes => ValueTypes;

		public override MonHistorianCapabilities Historian => MonHistorianCapabilities.DbConnector;

		public override MonTimestampOptions[] AllowedTimestampOptions { get; } =
		{
			MonTimestampOptions.None,
			MonTimestampOptions.OleAutomation,
			MonTimestampOptions.UnixSeconds,
			MonTimestampOptions.UnixMilliseconds,
			MonTimestampOptions.Rfc3339,
		};

		/// <summary>
		/// A one-element array holding the default value of MonConnectorAddressQualifier.
		/// </summary>
		public override MonConnectorAddressQualifier[] AllowedAddressQualifiers { get; } = new MonConnectorAddressQualifier[1];

		public override MonInsertMode[] SupportedInsertModes { get; } =
		{
			MonInsertMode.MultiValues
		};
	}
}
