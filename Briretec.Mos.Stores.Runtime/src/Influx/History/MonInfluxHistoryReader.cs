/*
 * Base for Influx history readers. It holds the InfluxDB driver and runs each generated query
 * through it. The tagset base class builds the queries and calls ExecuteSqlAsync. Each response's
 * JSON is wrapped together with the query's stage, so the parser task later knows which read stage
 * each value belongs to.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Runtime.History;
using Briretec.Mos.Stores.Runtime.Common.History;
using Briretec.Mos.Stores.Runtime.Influx.Driver;

namespace Briretec.Mos.Stores.Runtime.Influx.History
{
    public abstract class MonInfluxHistoryReader<TDataSource, TItem, TBaseAddress, TLeftQuery, TMiddleQuery,
            TRightQuery, TTask,
            TTaskArgs>
        : MonTagsetHistoryReader<TDataSource, TItem, TBaseAddress, MonInfluxHistoryTemporaryResult, TLeftQuery,
            TMiddleQuery, TRightQuery, TTask,
            TTaskArgs>
        where TDataSource : IMonObjectPrototype
        where TItem : MonFixedHistoryItem<TBaseAddress>
        where TBaseAddress : IMonHistoryAddressPrototype
        where TLeftQuery : MonHistorySql
        where TMiddleQuery : MonHistorySql
        where TRightQuery : MonHistorySql
        where TTask : MonInfluxHistoryParserTask<TDataSource, TItem, TBaseAddress, TTaskArgs>
        where TTaskArgs : MonInfluxHistoryParserArgs<TDataSource, TItem, TBaseAddress>
    {
        protected MonInfluxHistoryReader(IMonRuntimeHistorian historian, TDataSource prototype,
            [NotNull] MonInfluxDbDriver client) : base(historian,
            prototype)
        {
            // A null driver fails here at construction rather than later, when the first query
            // runs.
            Client = client ?? throw new ArgumentNullException(nameof(client));
        }

        protected MonInfluxDbDriver Client { get; }

        protected override async Task<MonInfluxHistoryTemporaryResult> ExecuteSqlAsync(
            MonReadHistoryParameters @params, MonHistorySql query,
            StringBuilder sql)
        {
            // The read's cancellation token goes to the driver, so cancelling the history read
            // also cancels the query being sent. ConfigureAwait(false) means the rest of this
            // method does not return to the caller's context.
            var m = await Client.ExecuteQueryAsync(@params.CancellationToken, sql)
                .ConfigureAwait(false);

            // The stage comes from the query object and not the response, which ties each JSON
            // body to the left, middle or right query that produced it.
            return new MonInfluxHistoryTemporaryResult(m.Content, query.Stage);
        }
    }
}
