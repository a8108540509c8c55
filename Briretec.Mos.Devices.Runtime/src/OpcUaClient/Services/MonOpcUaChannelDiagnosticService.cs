/*
 * Extends the OPC UA diagnostic service for primary client devices with one extra statistic: the
 * time of the last keep-alive. The constructor binds a projection to the info object's
 * LastKeepAliveUtcTime property and seeds it. FillProperties then lists that projection after the
 * properties the base class publishes.
 */
using System;
using System.Linq.Expressions;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Devices.OpcUaClient;

namespace Briretec.Mos.Devices.Runtime.OpcUaClient.Services {
   public class MonOpcUaChannelDiagnosticInfo : MonOpcUaDiagnosticInfo {
      /// <summary>
      /// The setter is internal, so only code in this assembly can write the value.
      /// </summary>
      public DateTime LastKeepAliveUtcTime { get; internal set; }
   }

   public class MonOpcUaChannelDiagnosticService : MonOpcUaDiagnosticService<IMonOpcUaClientPrimaryDevicePrototype, MonOpcUaChannelDiagnosticInfo> {
      public MonOpcUaChannelDiagnosticService([NotNull] IMonRuntimeDevice<IMonOpcUaClientPrimaryDevicePrototype> owner) : base(owner) {
         // Gets the PropertyInfo from the lambda on Instance, so the projection reads and writes
         // that exact property.
         var prop = MonLambdaUtils.GetPropertyInfo(Instance, x => x.LastKeepAliveUtcTime);
         LastKeepAliveUtcTime = MonMosUtils.CreateDiagnosticPropertyProjection<DateTime>(Owner, Instance, prop);
         // Starts at default(DateTime), which is 0001-01-01, until a keep-alive time is written.
         LastKeepAliveUtcTime.UpdateValue(default(DateTime));

      }

      public override void FillProperties(MonRuntimeObjectPropertyCollection collection) {
         base.FillProperties(collection);

         // Added after the base call, so it comes after the two subscription times.
         collection.Add(LastKeepAliveUtcTime);
      }

      /// <summary>
      /// Last time a KeepAliveNotify message was received in UTC time.
      /// </summary>
      public MonRuntimeStatisticProperty<DateTime> LastKeepAliveUtcTime { get; }
   }
}
