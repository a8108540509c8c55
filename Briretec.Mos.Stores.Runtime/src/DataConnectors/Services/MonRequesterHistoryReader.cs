/*
 * Reads historical values for groups of columnar addresses through the channel's current database
 * connector driver. Items with the same column-name collection form a group of at most
 * ItemsPerRequest items, and inside a group they are aggregated by address key. For each group,
 * GenerateStageList builds query options from the requester prototype and gets one query text per
 * relevant stage from the requester query service; only SQL requester prototypes are accepted.
 * ReadHistoryGroupCoreAsync then runs the stages in order through a driver reader and feeds each
 * matched row value into a result builder. Failures are logged and stored on the group as a
 * failure result rather than thrown to the caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Briretec.Common.Utils;
using Briretec.Mos.Core.Collections;
using Briretec.Mos.Core.Common;
using Briretec.Mos.Core.Converters;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Core.Runtime.History;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Stores.DataConnectors;
using Briretec.Mos.Stores.DataConnectors.Addresses;
using Opc.Ua.Server;

namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services {
	internal class MonRequesterHistoryReader : MonAggregatedHistoryGroupReader<MonValueCollection<string>, MonColumnSet, MonFixedHistoryItem<IMonColumnarAddressPrototype>, IMonColumnarAddressPrototype> {
		/// <summary>
		/// Last-logged time for reader errors, passed by reference to MonDateTimeUtils.IsTimeToEx
		/// with an interval of 25 * 1000, so repeated reader errors are not logged on every read.
		/// </summary>
		private long _lastErrorTime;

		private readonly IMonRequesterHistoryServiceInternal _service;
		private readonly IMonRuntimeDeviceBase _owner;

		/// <summary>
		/// Only prototype is null-checked here; _service is later called through a
		/// null-conditional, so a missing service just skips debug events.
		/// </summary>
		public MonRequesterHistoryReader([NotNull] IMonRequesterHistoryServiceInternal service, [NotNull] IMonRuntimeDeviceBase owner, [NotNull] IMonAbstractRequesterPrototype prototype) : base(owner) {
			_service = service;
			_owner = owner;
			Prototype = prototype ?? throw new ArgumentNullException(nameof(prototype));
		}

		/// <summary>
		/// The prototype's per-request item count caps how many items one group, and so one query,
		/// carries.
		/// </summary>
		protected override int GroupSize => Prototype.ItemsPerRequest;

		/// <summary>
		/// Items whose addresses share the same collection of column names end up in the same group
		/// and query.
		/// </summary>
		protected override MonValueCollection<string> GetGroupKey(MonFixedHistoryItem<IMonColumnarAddressPrototype> item) {
			return item.Address.GetColumnNameCollection();
		}

		protected override MonColumnSet GetAggregationKey(MonFixedHistoryItem<IMonColumnarAddressPrototype> item) {
			return item.Address.GetAddressKeyOrEmpty();
		}

		protected override MonFixedHistoryItem<IMonColumnarAddressPrototype> GetFixedItem(int opcIndex, IAggregateCalculator calculator, MonHistoryContinuePoint startFrom, IMonHistoryItemInfoProvider item) {
			var info = item.Info;
			var address = (IMonColumnarAddressPrototype)info.HistoryAddress;

			return new MonFixedHistoryItem<IMonColumnarAddressPrototype>(opcIndex, address, calculator, info.ValueConverter, info.Strict, info.OriginType, info.TargetType, startFrom);
		}

		/// <summary>
		/// Runs in two phases: setup, then stage execution. Each phase has its own catch, so the
		/// logged message tells whether query generation or execution failed.
		/// </summary>
		protected override async Task ReadHistoryGroupCoreAsync(MonReadHistoryParameters @params, MonAggregatedHistoryGroup<MonValueCollection<string>, MonColumnSet, MonFixedHistoryItem<IMonColumnarAddressPrototype>, IMonColumnarAddressPrototype> group) {
			IMonTimeZoneService tzs;
			MonDbConnectorDriverBase driver;
			ICollection<MonInternalStage> stages;

			// A missing driver, an unsupported prototype or a query-generation error ends the read
			// here, before any stage is run.
			try {
				driver = _owner.Gcs.GetChannelService<MonDbConnectorDriverBase>().CurrentDriver();
				stages = GenerateStageList(@params, group);
				tzs = _owner.GetService<IMonTimeZoneService>();
			}
			catch (Exception ex) {
				_owner.Log("Unable to read history data. The query cannot be generated: " + ex.Message, MonLogEventType.Error);
				group.Result = new MonReadHistoryFailure(ex);
				return;
			}

			try {
				var items = group.ItemsToRead.SelectMany(itm => itm.Item2);
				// Raw is in the stage list only when bounds are requested and no continue point
				// has moved past Raw (see GenerateStageList).
				var isRaw = stages.Select(x => x.Stage).Contains(MonReadHistoryStage.Raw);
				var builder = new MonReadHistoryResultBuilder(@params, _owner.HistorianCapabilities, items, isRaw);

				foreach (var stage in stages) {
					// Every stage's reader gets all items of the group as address plus (OPC index,
					// continue point, calculator, converter), so each stage can fill any item.
					IEnumerable<(IMonColumnarAddressPrototype key, (int opcIndex, MonHistoryContinuePoint startFrom, IAggregateCalculator calc, IMonRuntimeValueConverter converter) value)> addressAndIndices =
						group.ItemsToRead.SelectMany(itm => itm.Item2).Select(itm => (address: itm.Address, value: (opcIndex: itm.OpcIndex, startFrom: itm.StartFrom, calc: itm.Calculator, converter: itm.ValueConverter)));

					var keyColumns = stage.KeyColumns.Select(x => x.Name);
					var fieldColumns = stage.FieldColumns.Select(x => x.Name);

					using (var reader = driver.GetReader(Prototype, addressAndIndices, keyColumns, fieldColumns, Prototype.RequestTimeout)) {
						MonBeginReadResult res;

						try {
							res = await reader.BeginReadAsync(_owner, stage.Query, stage.Parameters, @params.CancellationToken).ConfigureAwait(false);
						}
						catch (OperationCanceledException oce) {
							@params.CancellationToken.ThrowIfCancellationRequested();
							throw new TimeoutException("The request could not be completed due to a timeout.", oce);
						}

						// Errors reported by the reader do not stop the stage; rows that were
						// returned are still processed.
						if (res.HasErrors) {
							if (MonDateTimeUtils.IsTimeToEx(ref _lastErrorTime, 25 * 1000, true)) {
								var msg = "An error occurred while trying to read historical data. " + res.SuppressedError.Message;
								_owner.Log(msg, MonLogEventType.Error);
							}
						}

						_service?.RaiseDebugStageEvent(new MonDebugStageEventArgs(stage.Stage, stage.Query));

						// For each row, MatchAddresses yields (address, index, value) triples;
						// value carries the tuple built for addressAndIndices.
						foreach (var row in reader.GetDataRows(@params.CancellationToken)) {
							foreach (var item in reader.MatchAddresses(null)) {
								var (address, index, value) = item;

								// A missing field value is recorded with Bad status and the
								// current UTC time, so the item still gets an entry for this row.
								if (!reader.TryGetValue(address.FieldName, address.DataType, index, out var val)) {
									builder.AddValue(value.opcIndex, DateTime.UtcNow, null, MonValueStatus.Bad, stage.Stage);
									continue;
								}

								MonValueStatus vs;

								// Default leaves the status at its default value; FieldValue reads
								// it from the prototype's status column and falls back to
								// InvalidStatus when that column has no value.
								switch (Prototype.StatusUsage) {
									case MonStatusUsage.Default:
										vs = default;
										break;
									case MonStatusUsage.FieldValue:
										vs = reader.TryGetStatus(Prototype.StatusName, out var vsv) ? vsv.Value : MonMosUtils.InvalidStatus;
										break;
									default:
										throw new ArgumentOutOfRangeException();

								}

								// A timestamp that cannot be read or converted with the zone
								// service's time zone is replaced by the current UTC time, and the
								// status becomes InvalidTimestamp, overriding the status chosen
								// above.
								if (!reader.TryGetUtcTimestamp(Prototype.TimestampName, Prototype.TimestampOptions,  tzs.TimeZone, out var ts)) {
									ts = DateTime.UtcNow;
									vs = MonMosUtils.InvalidTimestamp;
								}

								builder.AddValue(value.opcIndex, ts, val, vs, stage.Stage);
							}

							// Once the builder reports it cannot take more, both the row loop and
							// the stage loop stop, and the result is built from what was
							// collected.
							if (!builder.CanBeUsed)
								break;
						}
					}

					if (!builder.CanBeUsed)
						break;
				}

				group.Result = builder.GetResult();
			}
			catch (Exception ex) {
				var msg = "Unable to read history data. An error occurred during the execution: " + ex.Message;

				_owner.Log(msg, MonLogEventType.Error);
				group.Result = new MonReadHistoryFailure(ex);
			}
		}

		/// <summary>
		/// Builds the column templates once and turns them into one query per stage to run. For
		/// example, with no continue point, ReturnBounds set and a RightBoundTime given, the stages
		/// are Raw, Bounded and RightBound; with a continue point whose next stage is RightBound
		/// and bounds requested, only RightBound is left.
		/// </summary>
		private ICollection<MonInternalStage> GenerateStageList(MonReadHistoryParameters @params, MonAggregatedHistoryGroup<MonValueCollection<string>, MonColumnSet, MonFixedHistoryItem<IMonColumnarAddressPrototype>, IMonColumnarAddressPrototype> group) {
			var availableAddresses = MonConnectorCapabilities.Find(Prototype.ConnectorType);

			var options = group.ItemsToRead.Select(x => (key: x.Item1, prototypes: x.Item2.Select(y => y.Address)));
			var usage = MonTemplateColumnCollection.CountColumns(options);
			var columns = new MonTemplateColumnCollection(Prototype.TimestampName, Prototype.StatusName, availableAddresses, usage);
			var keys = columns.Where(x => x.IsKey).ToArray();
			var fields = columns.Where(x => x.IsField).ToArray();
			// Each address in the template groups is paired with the default value of its data
			// type.
			var groupsTemplate = MonTemplateGroupCollection.Create(options, usage, availableAddresses, x => x.key, x => x.prototypes.Select(y => (y, y.DataType.GetDefaultValue())));

			var schemas = _owner.GetService<IMonTimeZoneService>();
			var syntax = _owner.Gcs.ChannelPrototype<IMonAbstractConnectorChannelPrototype>().GetSyntaxOptions();
			MonQueryOptionsBase haOptions;

			// Any prototype that is not a SQL requester throws here, and the caller turns that
			// into a failure result.
			switch (Prototype) {
				case IMonSqlRequesterPrototype sqlProto: {
					var chan = _owner.Gcs.ChannelPrototype<IMonDatabaseChannelPrototype>();

					haOptions = new MonSqlQueryOptions("ha-read", columns, keys, fields, groupsTemplate, sqlProto.Limit, chan.Database, sqlProto.Schema, sqlProto.TableName, MonSortOrder.None, schemas.TimeZone, syntax, Prototype.TimestampOptions);
					break;
				}
				default:
					throw new InvalidOperationException("Unknown prototype");
			}

			var service = _owner.GetService<IMonRequesterQueryService>();
			var filteredStages = new List<MonInternalStage>();
			var relevantStages = new List<MonReadHistoryStage>();
			// Without a continue point the read starts at Raw; otherwise it resumes at the stage
			// the continue point names.
			var stage = group.ContinuePoint?.NextStage ?? MonReadHistoryStage.Raw;

			if (@params.ReturnBounds && stage == MonReadHistoryStage.Raw) {
				relevantStages.Add(MonReadHistoryStage.Raw);
			}

			if (stage == MonReadHistoryStage.Raw || stage == MonReadHistoryStage.Bounded) {
				relevantStages.Add(MonReadHistoryStage.Bounded);
			}

			if (@params.ReturnBounds) {
				// RightBound is queried only when a right bound time exists, whatever stage the
				// read resumes at.
				if (@params.RightBoundTime != null)
					relevantStages.Add(MonReadHistoryStage.RightBound);
			}

			try {
				foreach (var relevantStage in relevantStages) {
					var stageInfo = new MonReadHistoryStageInfo(relevantStage, @params, group.ContinuePoint);
					var outputParams = service.GetOrAddQueryText(this, haOptions, stageInfo, true, true);
					var stageItem = new MonInternalStage(stageInfo.Stage, outputParams.parameters.ToArray(), outputParams.builder, keys, fields);

					filteredStages.Add(stageItem);
				}
			}
			finally {
				// The cached query entry for this reader and the "ha-read" operation is removed
				// even when generating a stage throws.
				service.RemoveEntryFromCache(this, haOptions.Operation);
			}

			return filteredStages;
		}

		protected IMonAbstractRequesterPrototype Prototype { get; }

		/// <summary>
		/// Holds what one stage needs: its query text, output parameters and key and field columns;
		/// key and field columns are the same for all stages of one group.
		/// </summary>
		private class MonInternalStage {
			public MonInternalStage(MonReadHistoryStage stage, IMonTemplateOutputParameter[] parameters, StringBuilder query, MonTemplateColumn[] keyColumns, MonTemplateColumn[] fieldColumns) {
				Query = query ?? throw new ArgumentNullException(nameof(query));
				KeyColumns = keyColumns ?? throw new ArgumentNullException(nameof(keyColumns));
				FieldColumns = fieldColumns ?? throw new ArgumentNullException(nameof(fieldColumns));
				Stage = stage;
				Parameters = parameters ?? throw new ArgumentNullException(nameof(parameters));
			}

			public MonReadHistoryStage Stage { get; }
			public IMonTemplateOutputParameter[] Parameters { get; }
			public StringBuilder Query { get; }
			public MonTemplateColumn[] KeyColumns { get; }
			public MonTemplateColumn[] FieldColumns { get; }
		}
	}
}
