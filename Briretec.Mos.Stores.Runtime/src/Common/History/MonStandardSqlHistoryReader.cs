/*
 * Reads stored history for time series from an SQL database, using a connection, a command and a
 * query template that each subclass supplies. Left, data and right queries are built from the
 * distinct database ids of the items to read. Each query runs on its own freshly opened
 * connection, and its rows are copied into a MonStandardSqlTemporaryData tagged with the query's
 * stage. The collected results, together with the series-to-id map, go to a
 * MonStandardSqlParserTask, which matches rows back to items by id.
 */
using Opc.Ua.Server;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Net.Security;
using System.Text;
using System.Threading.Tasks;
using Briretec.Common.Utils;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Runtime.History;
using Briretec.Mos.Core.TimeSeries.Runtime;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Stores.Common.Addresses;
using Briretec.Mos.Stores.StandardSql;

namespace Briretec.Mos.Stores.Runtime.Common.History
{
	public abstract class MonStandardSqlHistoryReader<TBaseAddress> : MonTagsetHistoryReader<IMonStandardSqlStoreProviderPrototype, MonFixedTimeSeries<TBaseAddress>, TBaseAddress
		, MonStandardSqlTemporaryData, MonStandardSqlLeftQuery, MonStandardSqlDataQuery, MonStandardSqlRightQuery, MonStandardSqlParserTask<TBaseAddress>
		, MonStandardSqlParserArgs<TBaseAddress>> where TBaseAddress : IMonTimeSeriesDbStoreAddressPrototype
	{
		private readonly string _userAgent;
		
		/// <summary>
		/// Maps each runtime series to its integer id in the database. Rows are matched back to
		/// series through this map, and series with no entry are left out of the queries.
		/// </summary>
		protected readonly IDictionary<MonRuntimeTimeSeries, int> SeriesIds;
		private readonly RemoteCertificateValidationCallback _certificateValidation;

		protected MonStandardSqlHistoryReader(IMonRuntimeHistorian historian, IMonStandardSqlStoreProviderPrototype prototype,
			IDictionary<MonRuntimeTimeSeries, int> seriesIds, string userAgent, RemoteCertificateValidationCallback certificateValidation)
			: base(historian, prototype)
		{
			// Null and empty maps are both rejected; the empty case throws ArgumentException with
			// the parameter name as its message.
			SeriesIds = seriesIds ?? throw new ArgumentNullException(nameof(seriesIds));
			// Passed to CreateConnection as the application name of every connection.
			_userAgent = userAgent;
			if (SeriesIds.Count == 0)
			{
				throw new ArgumentException(nameof(seriesIds));
			}
			_certificateValidation = certificateValidation;
		}
		protected abstract DbConnection CreateConnection(IMonStandardSqlStoreProviderPrototype proto, string applicationName, RemoteCertificateValidationCallback certificateValidation); 
		protected override async Task<MonStandardSqlTemporaryData> ExecuteSqlAsync(MonReadHistoryParameters @params, MonHistorySql query, StringBuilder sql)
		{
			// A new connection is opened for every query and disposed once its rows are read, so
			// stages never share a connection.
			using (var connection = CreateConnection(Prototype, _userAgent, _certificateValidation))
			{
				await connection.OpenAsync().ConfigureAwait(false);
				using (var command = CreateCommandWithParameters(connection, @params, query, sql))
				using (var reader = await command.ExecuteReaderAsync(@params.CancellationToken).ConfigureAwait(false))
				{
					var results = new MonStandardSqlTemporaryData(query.Stage);
					// Columns are read by position (0 time, 1 value as double, 2 status, 3 series
					// id), so the template must select them in that order. The time is only
					// relabelled as UTC, not converted. Status and id go through Convert.ToInt32,
					// so any numeric column type works.
					while (reader.Read())
					{
						var row = new MonStandardSqlRow
						{
							UtcTime = DateTime.SpecifyKind(reader.GetDateTime(0),DateTimeKind.Utc),
							Value = reader.GetDouble(1),
							Status = Convert.ToInt32(reader.GetValue(2)),
							Id = Convert.ToInt32(reader.GetValue(3))
						};
						results.Rows.Add(row);
					}
					return results;
				}
			}
		}
		protected override int GroupSize => Prototype.SeriesPerRequest;

		protected abstract DbCommand CreateCommandWithParameters(DbConnection connection, MonReadHistoryParameters @params, MonHistorySql query, StringBuilder sql);
		protected override MonFixedTimeSeries<TBaseAddress> GetFixedItem(int opcIndex, IAggregateCalculator calculator,
			MonHistoryContinuePoint startFrom, IMonHistoryItemInfoProvider item)
		{
			var itemInfo = item.Info;
			// Both casts throw InvalidCastException on a mismatched address or item; the
			// underlying series is kept so its id can later be looked up in SeriesIds.
			var address = (TBaseAddress) itemInfo.HistoryAddress;
			var underlying = (MonRuntimeTimeSeries) item;
			return new MonFixedTimeSeries<TBaseAddress>
					(opcIndex, address,
						calculator, itemInfo.ValueConverter,
						itemInfo.Strict, itemInfo.OriginType, itemInfo.TargetType,
						startFrom, underlying);
		}
		protected override MonTagsetKeyCollection GetGroupKey(MonFixedTimeSeries<TBaseAddress> item)
		{
			// Returns null for every item; no tagset key is used for this store.
			return null;
		}

		protected abstract MonStandardSqlQueryTemplate CreateTemplate();
		protected abstract string DatabaseParameterPrefix { get; }

		/// <summary>
		/// Items whose series has no entry in SeriesIds are skipped. For items mapped to 5, 7 and
		/// 5, the list holds 5 and 7, in no promised order.
		/// </summary>
		private void TakeSqlParameters(IEnumerable<MonFixedTimeSeries<TBaseAddress>> itemsToRead, out IList<int> ids)
		{
			var seriesIdsHashSet = new HashSet<int>();
			foreach (var item in itemsToRead)
			{
				if (SeriesIds.TryGetValue(item.Underlying, out var id))
				{
					if (!seriesIdsHashSet.Contains(id))
					{
						seriesIdsHashSet.Add(id);
					}
				}
			}
			ids = seriesIdsHashSet.ToList();
		}

		/// <summary>
		/// The three builders differ only in the query class. Each recomputes the id list and
		/// passes CreateTemplate as a factory.
		/// </summary>
		protected override MonStandardSqlLeftQuery CreateLeftSql(MonReadHistoryParameters @params, IEnumerable<MonFixedTimeSeries<TBaseAddress>> itemsToRead, MonHistoryContinuePoint continuePoint)
		{
			TakeSqlParameters(itemsToRead, out var ids);
			return new MonStandardSqlLeftQuery(@params, continuePoint,
				Prototype.Database, Prototype.Schema, Prototype.TablePrefix,
				ids, CreateTemplate, DatabaseParameterPrefix);
		}
		protected override MonStandardSqlDataQuery CreateMiddleSql(MonReadHistoryParameters @params, IEnumerable<MonFixedTimeSeries<TBaseAddress>> itemsToRead, MonHistoryContinuePoint continuePoint)
		{
			TakeSqlParameters(itemsToRead, out var ids);
			return new MonStandardSqlDataQuery(@params, continuePoint, Prototype.Database, Prototype.Schema, Prototype.TablePrefix,
				ids, CreateTemplate, DatabaseParameterPrefix);
		}
		protected override MonStandardSqlRightQuery CreateRightSql(MonReadHistoryParameters @params, IEnumerable<MonFixedTimeSeries<TBaseAddress>> itemsToRead, MonHistoryContinuePoint continuePoint)
		{
			TakeSqlParameters(itemsToRead, out var ids);
			return new MonStandardSqlRightQuery(@params, continuePoint, Prototype.Database, Prototype.Schema, Prototype.TablePrefix,
				ids, CreateTemplate, DatabaseParameterPrefix);
		}
		protected override MonStandardSqlParserTask<TBaseAddress> CreateParserTask(MonStandardSqlParserArgs<TBaseAddress> args)
		{
			return new MonStandardSqlParserTask<TBaseAddress>(this, args, null);
		}

		protected override MonStandardSqlParserArgs<TBaseAddress> CreateParserTaskArgs(IMonRuntimeHistorian historian,
			IMonStandardSqlStoreProviderPrototype prototype,
			MonReadHistoryParameters @params, MonAggregatedHistoryGroup<MonTagsetKeyCollection, MonUnit, MonFixedTimeSeries<TBaseAddress>, TBaseAddress> group, IList<MonStandardSqlTemporaryData> temporaryResults)
		{
			// The reader's own map is passed on, so the parser matches rows against the same ids
			// the queries were built from.
			return new MonStandardSqlParserArgs<TBaseAddress>(historian, @params, temporaryResults, prototype, group, SeriesIds);
		}
	}
}
