/*
 * Gathers small helpers for data connectors. They classify connector types, pick the SQL-like
 * syntax options for a channel, and build address keys. They also map REST verbs to HttpMethod and
 * license feature names. A pair of ShouldDropEntry overloads decides whether a cached requester or
 * channel must be rebuilt when its prototype changes. The rebuild check for ODBC channels compares
 * the same six syntax settings that GetSyntaxOptions copies into a new MonMutableSyntaxOptions.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using MoreLinq;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Stores.DataConnectors.Addresses;
using Scriban;

namespace Briretec.Mos.Stores.DataConnectors
{
	public static class MonConnectorExtensions
	{
		public const string InternalParamPrefix = "__intpar";

		public const int StandardItemsPerRequest = 250;

		/// <summary>
		/// Postgres and ODBC count as ADO.NET connectors; Influx 2.x and REST do not, and any other
		/// enum value throws.
		/// </summary>
		public static bool IsAdoNet(this MonConnectorType type)
		{
			switch (type)
			{
				case MonConnectorType.Postgres:
				case MonConnectorType.Odbc:
					return true;

				case MonConnectorType.Influx2X:
				case MonConnectorType.Rest:
					return false;

				default:
					throw new ArgumentOutOfRangeException(nameof(type), type, null);
			}
		}

		/// <summary>
		/// Maximum number of items to read
		/// </summary>
		public static int MaxCountToRead(this IMonCommonAbstractRequester requester)
		{
			return requester.ItemsPerRequest;
		}

		/// <summary>
		/// Maximum number of items to write
		/// </summary>
		public static int MaxCountToWrite(this IMonCommonAbstractRequester requester)
		{
			return requester.ItemsPerWrite;
		}

		/// <summary>
		/// Returns true when the two requester prototypes differ in any setting that forces a
		/// rebuild. The timestamp and status usage and names are checked first and decide alone
		/// when they differ. After that, SQL prototypes compare sort order, limit, schema and table
		/// name. REST prototypes compare with !=, which on interface-typed operands is reference
		/// inequality, so two separate REST prototype objects count as changed even when their
		/// settings match. Any other pairing returns false.
		/// </summary>
		public static bool ShouldDropEntry(this IMonAbstractRequesterPrototype first, IMonAbstractRequesterPrototype second)
		{
			bool diff = first?.TimestampUsage != second.TimestampUsage ||
						first.TimestampName != second.TimestampName ||
						first.StatusUsage != second.StatusUsage ||
						first.StatusName != second.StatusName;
			if (diff)
			{
				return true;
			}

			// these parameters are updated by template
			if (first is IMonSqlRequesterPrototype firstSql)
			{
				// Reached only when first is a SQL prototype; second is assumed to be one too.
				var secondSql = (IMonSqlRequesterPrototype) second;
				diff = firstSql.SortOrder != secondSql.SortOrder ||
					firstSql.Limit != secondSql.Limit ||
					firstSql.Schema != secondSql.Schema ||
					firstSql.TableName != secondSql.TableName;
			}
			else if (first is IMonRestRequesterPrototype firstRest && second is IMonRestRequesterPrototype secondRest)
			{
				return firstRest != secondRest;
			}

			return diff;
		}

		/// <summary>
		/// For two ODBC channels, any difference in quoting, date format or limit clause settings
		/// means a rebuild, because GetSyntaxOptions reads exactly these fields. Two REST channels
		/// are compared by reference. Every other pairing keeps the entry.
		/// </summary>
		public static bool ShouldDropEntry(this IMonAbstractConnectorChannelPrototype first, IMonAbstractConnectorChannelPrototype second)
		{
			if (first is IMonCommonOdbcChannel firstOdbc && second is IMonCommonOdbcChannel secondOdbc)
			{
				// these parameters are updated by template (and so force channel recreation)
				bool diff = firstOdbc.StartIdentQuote != secondOdbc.StartIdentQuote ||
					firstOdbc.EndIdentQuote != secondOdbc.EndIdentQuote ||
					firstOdbc.TextQuote != secondOdbc.TextQuote ||
					firstOdbc.DateTimeFormat != secondOdbc.DateTimeFormat ||
					firstOdbc.LimitClauseFormat != secondOdbc.LimitClauseFormat ||
					firstOdbc.LimitClauseLocation != secondOdbc.LimitClauseLocation;
				return diff;
			}

			if (first is IMonRestChannelPrototype firstRest && second is IMonRestChannelPrototype secondRest)
			{
				return firstRest != secondRest;
			}

			return false;
		}

		/// <summary>
		/// A null ColumnSet is replaced by MonColumnSet.Empty, so callers never see null.
		/// </summary>
		public static MonColumnSet GetAddressKeyOrEmpty(this IMonCommonColumnarAddress address)
			=> address.ColumnSet ?? MonColumnSet.Empty;

		/// <summary>
		/// Postgres, Influx 2.x and REST return shared singletons. ODBC returns a new
		/// MonMutableSyntaxOptions on each call, built from the channel's own quoting, date and
		/// limit settings. The cast to IMonCommonOdbcChannel relies on an ODBC connector type
		/// implying that interface.
		/// </summary>
		public static IMonExpressionDisplayOptions? GetSyntaxOptions(this IMonCommonAbstractConnectorChannel channel)
		{
			switch (channel.ConnectorType)
			{
				case MonConnectorType.Postgres:
					return MonPostgresSyntaxOptions.Instance;

				case MonConnectorType.Influx2X:
					return MonInflux2XSyntaxOptions.Instance;

				case MonConnectorType.Odbc:
					var odbc = (IMonCommonOdbcChannel) channel;
					return new MonMutableSyntaxOptions(
						odbc.StartIdentQuote,
						odbc.EndIdentQuote,
						odbc.TextQuote,
						odbc.DateTimeFormat,
						odbc.LimitClauseFormat,
						odbc.LimitClauseLocation);

				case MonConnectorType.Rest:
					return MonRestJsonSyntaxOptions.Instance;

				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Returns a sample value for each listed expression value type, for example 1L for Long
		/// and 1 for Int. Any other type throws.
		/// </summary>
		public static object GetDefaultValue(this MonExpressionValueType valueType)
		{
			switch (valueType)
			{
				case MonExpressionValueType.Long:
					return 1L;

				case MonExpressionValueType.String:
					return "some_text";

				case MonExpressionValueType.Boolean:
					return true;

				case MonExpressionValueType.Int:
					return 1;

				default:
					throw new ArgumentOutOfRangeException(nameof(valueType), valueType, null);
			}
		}

		/// <summary>
		/// The type tests run in order: columnar, then path, then variable. An address that
		/// implements more than one of these interfaces therefore gets a columnar key first. Any
		/// other kind throws an ArgumentException naming the runtime type.
		/// </summary>
		public static MonConnectorAddressKey GetAddressKey(this IMonCommonConnectorAddress address)
		{
			if (address is IMonCommonColumnarAddress columnar)
			{
				return new MonColumnarAddressKey(GetAddressKeyOrEmpty(columnar));
			}

			if (address is IMonCommonPathDataAddress path)
			{
				return new MonPathAddressKey(
					path.PathType, path.Path, path.ValuePath, path.StatusPath, path.TimestampPath);
			}

			if (address is IMonCommonVariableAddress variable)
			{
				return new MonVariableAddressKey(variable.Ident);
			}

			throw new ArgumentException("Unexpected type of address (" + address.GetType().FullName + ")");
		}

		public static HttpMethod ToHttpMethod(this MonRestRequestMethod method)
		{
			switch (method)
			{
				case MonRestRequestMethod.Get:
					return HttpMethod.Get;

				case MonRestRequestMethod.Post:
					return HttpMethod.Post;

				case MonRestRequestMethod.Put:
					return HttpMethod.Put;

				case MonRestRequestMethod.Delete:
					return HttpMethod.Delete;

				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Postgres and ODBC map to the same SQL feature name, so both need the same license
		/// feature.
		/// </summary>
		public static string ToLicenseFeature(this MonConnectorType type)
		{
			switch (type)
			{
				case MonConnectorType.Rest:
					return "rest-conn";

				case MonConnectorType.Influx2X:
					return "influx-conn";

				case MonConnectorType.Postgres:
				case MonConnectorType.Odbc:
					return "sql-conn";

				default:
					throw new ArgumentOutOfRangeException(nameof(type), type, null);
			}
		}

		/// <summary>
		/// A requester counts as a custom template when it implements
		/// IMonCommonCustomQueryTemplate.
		/// </summary>
		public static bool IsCustomTemplate(this IMonCommonAbstractRequester @this) => @this is IMonCommonCustomQueryTemplate;
	}
}
