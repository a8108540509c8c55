using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Stores.DataConnectors;
using Briretec.Mos.Stores.DataConnectors.Addresses;
using Briretec.Mos.Stores.DataConnectors.Runtime;
using Briretec.Mos.Stores.Runtime.DataConnectors.Services;

namespace Briretec.Mos.Stores.Runtime.DataConnectors
{
    /// <summary>
    /// Runtime for an InfluxDB 2.x time-stamped request.
    /// </summary>
    public class MonInflux2XTimeStampedRequesterRuntime :
        MonTimeStampedRequesterRuntime<IMonInflux2XTimeStampedSql, IMonInflux2XTimeStampedSqlPrototype,
            IMonConnectorAddressPrototype>,
        IMonInflux2XTimeSeriesDataSetRuntime
    {
        public MonInflux2XTimeStampedRequesterRuntime(IMonInflux2XTimeStampedSql creator) : base(creator)
        {
        }

        /// <summary>
        /// Its queries go over HTTP, so it reports HTTP diagnostics, as REST requests do.
        /// </summary>
        protected override IMonDiagnosticService CreateDiagnosticService(IMonRuntimeDevice<IMonInflux2XTimeStampedSqlPrototype> owner)
        {
            return new MonHttpRequestDiagnosticService<IMonInflux2XTimeStampedSqlPrototype>(owner);
        }
    }
}
