using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Stores.DataConnectors;
using Briretec.Mos.Stores.DataConnectors.Addresses;
using Briretec.Mos.Stores.DataConnectors.Runtime;
using Briretec.Mos.Stores.Runtime.DataConnectors.Services;

namespace Briretec.Mos.Stores.Runtime.DataConnectors
{
    /// <summary>
    /// Runtime for an InfluxDB 2.x custom query request.
    /// </summary>
    public class MonInflux2XCustomSqlRuntime :
        MonCustomQueryRequesterRuntime<IMonInflux2XCustomSql, IMonInflux2XCustomSqlPrototype,
            IMonConnectorAddressPrototype>, IMonInflux2XCustomSqlRuntime
    {
        public MonInflux2XCustomSqlRuntime(IMonInflux2XCustomSql creator) : base(creator)
        {
        }

        /// <summary>
        /// Its queries go over HTTP, so it reports HTTP diagnostics, as REST requests do.
        /// </summary>
        protected override IMonDiagnosticService CreateDiagnosticService(IMonRuntimeDevice<IMonInflux2XCustomSqlPrototype> owner)
        {
            return new MonHttpRequestDiagnosticService<IMonInflux2XCustomSqlPrototype>(owner);
        }
    }
}
