/*
 * Publishes the HTTP status code most recently seen by a requester device as a diagnostic
 * statistic, next to the statistics the base requester diagnostics report. The constructor binds a
 * statistic property to the diagnostic info's status code field and seeds it with -1.
 * FillProperties adds that property after the base properties.
 */
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Stores.DataConnectors;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
    public class MonHttpRequestDiagnosticInfo : MonDiagnosticInfo
    {
        [Description("LastStatusCode")]
        public int LastStatusCode { get; set; }
    }

    public class MonHttpRequestDiagnosticService<TPrototype> : MonRequesterDiagnosticService<TPrototype, MonHttpRequestDiagnosticInfo>, IMonHttpRequestDiagnosticService
        where
        TPrototype : IMonAbstractRequesterPrototype
    {
        public MonHttpRequestDiagnosticService(IMonRuntimeDevice<TPrototype> owner)
            : base(owner)
        {
            // The property info comes from a lambda over Instance, so the binding follows the info
            // property by compile-time reference instead of a string name.
            LastStatusCode = MonMosUtils.CreateDiagnosticPropertyProjection<int>(Owner, Instance, MonLambdaUtils.GetPropertyInfo(Instance, x => x.LastStatusCode));

            // -1 lies outside the HTTP status range, so it reads as "no response yet" until a real
            // code is recorded.
            LastStatusCode.UpdateValue(-1);
        }

        public override void FillProperties(MonRuntimeObjectPropertyCollection collection)
        {
            base.FillProperties(collection);

            collection.Add(LastStatusCode);
        }

        public MonRuntimeStatisticProperty<int> LastStatusCode { get; }
    }
}
