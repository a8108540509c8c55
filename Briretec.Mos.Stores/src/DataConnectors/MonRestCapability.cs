/*
 * Describes what the REST connector supports. It has no query parameters, no insert modes and no
 * historian support. It allows three timestamp options. Unlike the ODBC capability, it overrides
 * SupportedAddressTypes to allow columnar, variable, JPath and XPath addresses.
 */
using System;
using Briretec.Mos.Core.Runtime.History;
using Briretec.Mos.Stores.DataConnectors.Addresses;

namespace Briretec.Mos.Stores.DataConnectors
{
	public class MonRestCapability : MonConnectorCapabilities
	{
		public override bool IsArraySupported => true;

		public override bool CanRenderArray => true;

		/// <summary>
		/// Parameterization is off, so ParameterPrefix is empty and DefaultQueryText is empty too.
		/// </summary>
		public override bool CanBeParametrized => false;

		public override bool UseNamedParameter => false;

		public override int MaxParameterCount => -1;

		public override string ParameterPrefix => string.Empty;

		public override string ShortName => "rest";

		public override bool HasSchema => false;

		public override string DefaultQueryText => string.Empty;

		public override MonConnectorType ConnectorType => MonConnectorType.Rest;

		public override MonExpressionValueType[] SupportedColumnTypes => ValueTypes;

		public override MonHistorianCapabilities Historian => MonHistorianCapabilities.Unsupported;

		public override MonTimestampOptions[] AllowedTimestampOptions { get; } =
		{
			MonTimestampOptions.Rfc3339,
			MonTimestampOptions.UnixMilliseconds,
			MonTimestampOptions.UnixSeconds,
		};

		/// <summary>
		/// As for ODBC, a one-element array holding the qualifier's default value.
		/// </summary>
		public override MonConnectorAddressQualifier[] AllowedAddressQualifiers { get; } = new MonConnectorAddressQualifier[1];

		/// <summary>
		/// An empty array, so no insert mode can be chosen for REST.
		/// </summary>
		public override MonInsertMode[] SupportedInsertModes { get; } = Array.Empty<MonInsertMode>();

		public override MonConnectorAddressType[] SupportedAddressTypes { get; } =
		{
			MonConnectorAddressType.Columnar,
			MonConnectorAddressType.Variable,
			MonConnectorAddressType.JPath,
			MonConnectorAddressType.XPath,
		};
	}
}
