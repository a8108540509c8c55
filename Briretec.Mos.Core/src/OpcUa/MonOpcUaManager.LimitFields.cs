using System;
using CsvHelper;
using Briretec.Common;
using Briretec.Mos.Core.DataModel;
using Briretec.Mos.Core.Json;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Security;
using Briretec.Mos.Core.ObjectModel.References;
using Opc.Ua;
using CsvHelper.Configuration;
using CsvHelper.Configuration.Attributes;
using Briretec.Mos.License;
using Briretec.Mos.Core.OpcUa.Runtime;
using Briretec.Mos.Core.Aspects;

namespace Briretec.Mos.Core.OpcUa
{
#pragma warning disable MN1048
#pragma warning disable MN1012
	public sealed partial class MonOpcUaManager
		: MonManagerBase<
			IMonRuntimeOpcUaManager,
			MonOpcUaManagerPrototype>
	{
		/// <summary>Holds the maximum execution time for alias processing.
		/// </summary>
		[MonAspectSettings(
			RelatedProperties = new[] { "AliasMaxExecutionTime" })] 
		private int _aliasMaxExecutionTime = 15000;

		/// <summary>Holds the maximum number of subscriptions per session.
		/// </summary>
		[MonAspectSettings(
			RelatedProperties = new[] { "MaxSubscriptionCount" })]
		private int _maxSubscriptionCount = DEFAULT_MAX_SUBSCRIPTION_COUNT;

		/// <summary>Holds the maximum number of active continuation points 
		/// per session.</summary>
		[MonAspectSettings(
			RelatedProperties = new[] { "MaxHistoryContinuationPoints" })]
		private int _maxHistoryContinuationPoints = DEFAULT_MAX_HISTORY_CONTINUATION_POINTS;

		/// <summary>Holds the minimum interval for history request processing.
		/// </summary>
		[MonAspectSettings(
			RelatedProperties = new[] { "MinHistoryProcessingInterval" })]
		private long _minHistoryProcessingInterval = DEFAULT_MIN_HISTORY_PROCESSING_INTERVAL;

		/// <summary>Holds the maximum time which a client can ask for 
		/// historical data within a single request.</summary>
		[MonAspectSettings(
			RelatedProperties = new[] { "MaxHistoryTimeDomain" })]
		private long _maxHistoryTimeDomain = DEFAULT_MAX_HISTORY_TIME_DOMAIN;

		/// <summary>
		/// One CSV row per alias rule; implements IMonCommonOpcUaAlias so imported rows can be
		/// handled like any other alias.
		/// </summary>
		public class MonCsvOpcUaAlias : IMonCommonOpcUaAlias
		{
			/// <summary>
			/// The Name attributes fix the CSV header text, so renaming a property does not change
			/// the file format, but changing a header string breaks existing import files.
			/// </summary>
			[CsvHelper.Configuration.Attributes.Name("ID")]
			public uint ID { get; set; }

			/// <summary>
			/// Pattern and Replacement are read as written; an empty or missing cell imports as an
			/// empty or null string.
			/// </summary>
			[CsvHelper.Configuration.Attributes.Name("Namespace Index")]
			public int NamespaceIndex { get; set; }

			[CsvHelper.Configuration.Attributes.Name("Pattern")]
			public string Pattern { get; set; }

			[CsvHelper.Configuration.Attributes.Name("Replacement")]
			public string Replacement { get; set; }

			/// <summary>
			/// CsvHelper maps this enum by its member name or number, so renaming a
			/// MonOpcUaAliasType member breaks files that store names.
			/// </summary>
			[CsvHelper.Configuration.Attributes.Name("Type")]
			public MonOpcUaAliasType Type { get; set; }
		}
	}
}
#pragma warning restore MN1012
#pragma warning restore MN1048
