/*
 * Base diagnostic service for OPC UA client devices that publishes two DateTime statistics taken
 * from the device's subscription. The constructor creates projections onto the info object's
 * SubscriptionPublishTime and SubscriptionLastNotificationTime and seeds both with
 * default(DateTime). FillProperties exposes them after the base properties. SpecialActionAsync
 * refreshes both from the subscription held by the owner's IMonOpcUaObtainService.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Devices.OpcUaClient;

namespace Briretec.Mos.Devices.Runtime.OpcUaClient.Services {
   /// <summary>
   /// The new() constraint on TInfo lets the info type be created without arguments, and the
   /// TDevice constraint ties every subclass to an OPC UA client device prototype.
   /// </summary>
   public abstract class MonOpcUaDiagnosticService<TDevice, TInfo> : MonDiagnosticService<TDevice, TInfo>, IMonSpecialActionProducer
      where TDevice : IMonOpcUaClientDevicePrototype
      where TInfo : MonOpcUaDiagnosticInfo, new() {

      protected MonOpcUaDiagnosticService([NotNull] IMonRuntimeDevice<TDevice> owner) : base(owner) {
         var prop = MonLambdaUtils.GetPropertyInfo(Instance, x => (object) x.SubscriptionPublishTime);
         _subscriptionPublishTime = MonMosUtils.CreateDiagnosticPropertyProjection<DateTime>(Owner, Instance, prop);
         _subscriptionPublishTime.UpdateValue(default(DateTime));

         // Reuses prop for the second property; the two projections are built the same way.
         prop = MonLambdaUtils.GetPropertyInfo(Instance, x => (object) x.SubscriptionLastNotificationTime);
         _subscriptionLastNotificationTime = MonMosUtils.CreateDiagnosticPropertyProjection<DateTime>(Owner, Instance, prop);
         _subscriptionLastNotificationTime.UpdateValue(default(DateTime));
      }

      public override void FillProperties(MonRuntimeObjectPropertyCollection collection) {
         base.FillProperties(collection);

         collection.Add(_subscriptionPublishTime);
         collection.Add(_subscriptionLastNotificationTime);
      }

      public Task SpecialActionAsync(MonSpecialActionParameters @params) {
         // With no subscription, both values fall back to DateTime.MinValue, which equals the
         // default(DateTime) seed, so they read the same as before any refresh.
         var subscription = Owner.GetService<IMonOpcUaObtainService>().Subscription;

         _subscriptionPublishTime.Value = subscription?.PublishTime ?? DateTime.MinValue;
         _subscriptionLastNotificationTime.Value = subscription?.LastNotificationTime ?? DateTime.MinValue;

         // All the work is synchronous, so an already completed task is returned.
         return Task.CompletedTask;
      }

      /// <summary>
      /// Both fields are assigned once in the constructor and are only changed through .Value
      /// afterwards.
      /// </summary>
      private readonly MonRuntimeStatisticProperty<DateTime> _subscriptionPublishTime;
      private readonly MonRuntimeStatisticProperty<DateTime> _subscriptionLastNotificationTime;
   }

   /// <summary>
   /// The sub-device variant uses the plain info type, so it publishes only the two subscription
   /// times.
   /// </summary>
   public class MonOpcUaLinkedDeviceDiagnosticService : MonOpcUaDiagnosticService<IMonOpcUaClientSubDevicePrototype, MonOpcUaDiagnosticInfo> {

      public MonOpcUaLinkedDeviceDiagnosticService([NotNull] IMonRuntimeDevice<IMonOpcUaClientSubDevicePrototype> owner) : base(owner) { }

   }

}
