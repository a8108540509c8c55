using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Stores.Influx;

namespace Briretec.Mos.Stores.Runtime.Influx.Services
{
    /// <summary>
    /// The diagnostics of an InfluxDB connector: the common counters and communication state.
    /// </summary>
    public class MonInfluxDiagnosticService : MonDiagnosticService<MonInfluxConnectorPrototype, MonDiagnosticInfo>
    {
        public MonInfluxDiagnosticService([NotNull] IMonRuntimeDevice<MonInfluxConnectorPrototype> owner) : base(owner)
        {
        }
    }
}
