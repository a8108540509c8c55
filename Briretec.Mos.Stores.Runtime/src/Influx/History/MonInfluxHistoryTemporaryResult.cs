/*
 * Pairs the raw JSON of one InfluxDB response with the read stage of the query that produced it,
 * for the parser task to use.
 */
using System.Text;
using Briretec.Mos.Core.Runtime.History;

namespace Briretec.Mos.Stores.Runtime.Influx.History
{
    public sealed class MonInfluxHistoryTemporaryResult
    {
        public MonInfluxHistoryTemporaryResult(StringBuilder json, MonReadHistoryStage stage)
        {
            Json = json;
            Stage = stage;
        }

        public StringBuilder Json { get; }
        public MonReadHistoryStage Stage { get; }
    }
}
