/*
 * Adapts the generic capacity device runtime to an OPC UA client. It mirrors fourteen subscription
 * and monitoring settings of the design-time device as runtime properties, maps OPC UA exceptions
 * to value statuses and communication errors, and registers the OPC UA obtain and write services.
 * The constructor builds one projection per setting from the creator. FillProperties publishes
 * those same projections, and UpdateSnapshotCore pushes the current prototype's values into them,
 * so all three lists must name the same settings. Exceptions reach either
 * TranslateExceptionToStatus, which turns them into a status, or PollReadWriteErrorInterceptor,
 * which rethrows selected ones as communication failures.
 */
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Devices.OpcUaClient;
using Briretec.Mos.Devices.OpcUaClient.Addresses;
using Briretec.Mos.Devices.OpcUaClient.Runtime;
using Briretec.Mos.Devices.Runtime.OpcUaClient.Controllers;
using Briretec.Mos.Devices.Runtime.OpcUaClient.Errors;
using Briretec.Mos.Devices.Runtime.OpcUaClient.Services;
using Briretec.Mos.Devices.Runtime.Properties;
using Opc.Ua;
using System;

namespace Briretec.Mos.Devices.Runtime.OpcUaClient
{
    public abstract class MonRuntimeOpcUaClientDevice<TCreator, TDevice>
        : MonRuntimeCapacityDevice<TCreator, TDevice, IMonOpcUaClientDataAddressPrototype,
              MonOpcUaClientObtainer<TDevice>, MonOpcUaClientDriver>, IMonRuntimeOpcUaClientDeviceBase
        where TCreator : IMonOpcUaClientDevice
        where TDevice : IMonOpcUaClientDevicePrototype
    {
        /// <summary>
        /// Runtime projections of the creator's subscription and monitoring settings; each is
        /// created once in the constructor and afterwards only has its value updated, never
        /// replaced.
        /// </summary>
        private readonly MonRuntimeSimpleDesignProperty _publishingInterval;
        private readonly MonRuntimeSimpleDesignProperty _maxNotificationsPerPublish;
        private readonly MonRuntimeSimpleDesignProperty _keepAliveCount;
        private readonly MonRuntimeSimpleDesignProperty _subscriptionPriority;
        private readonly MonRuntimeSimpleDesignProperty _lifetimeCount;
        private readonly MonRuntimeSimpleDesignProperty _sampleInterval;
        private readonly MonRuntimeSimpleDesignProperty _queueSize;
        private readonly MonRuntimeSimpleDesignProperty _discardOldest;
        private readonly MonRuntimeSimpleDesignProperty _deadbandType;
        private readonly MonRuntimeSimpleDesignProperty _deadbandValue;
        private readonly MonRuntimeSimpleDesignProperty _dataChangeTrigger;
        private readonly MonRuntimeSimpleDesignProperty _usedTimestamp;
        private readonly MonRuntimeSimpleDesignProperty _reapplyingChanges;
        private readonly MonRuntimeSimpleDesignProperty _updateMode;

        protected MonRuntimeOpcUaClientDevice(TCreator creator) : base(creator)
        {
            // Each lambda only selects which creator property to project, and the cast picks that
            // setting from IMonCommonOpcUaClientDevice; the returned property info is what ties
            // the projection to the creator.
            _publishingInterval = this.CreateDesignPropertyProjection(creator.GetPropertyInfo(p => ((IMonCommonOpcUaClientDevice)p).PublishingInterval));
            _maxNotificationsPerPublish = this.CreateDesignPropertyProjection(creator.GetPropertyInfo(p => ((IMonCommonOpcUaClientDevice)p).MaxNotificationsPerPublish));
            _keepAliveCount = this.CreateDesignPropertyProjection(creator.GetPropertyInfo(p => ((IMonCommonOpcUaClientDevice)p).KeepAliveCount));
            _subscriptionPriority = this.CreateDesignPropertyProjection(creator.GetPropertyInfo(p => ((IMonCommonOpcUaClientDevice)p).SubscriptionPriority));
            _lifetimeCount = this.CreateDesignPropertyProjection(creator.GetPropertyInfo(p => ((IMonCommonOpcUaClientDevice)p).LifetimeCount));
            _sampleInterval = this.CreateDesignPropertyProjection(creator.GetPropertyInfo(p => ((IMonCommonOpcUaClientDevice)p).SampleInterval));
            _queueSize = this.CreateDesignPropertyProjection(creator.GetPropertyInfo(p => ((IMonCommonOpcUaClientDevice)p).QueueSize));
            _discardOldest = this.CreateDesignPropertyProjection(creator.GetPropertyInfo(p => ((IMonCommonOpcUaClientDevice)p).DiscardOldest));
            _deadbandType = this.CreateDesignPropertyProjection(creator.GetPropertyInfo(p => ((IMonCommonOpcUaClientDevice)p).DeadbandType));
            _deadbandValue = this.CreateDesignPropertyProjection(creator.GetPropertyInfo(p => ((IMonCommonOpcUaClientDevice)p).DeadbandValue));
            _dataChangeTrigger = this.CreateDesignPropertyProjection(creator.GetPropertyInfo(p => ((IMonCommonOpcUaClientDevice)p).DataChangeTrigger));
            _usedTimestamp = this.CreateDesignPropertyProjection(creator.GetPropertyInfo(p => ((IMonCommonOpcUaClientDevice)p).UsedTimestamp));
            _reapplyingChanges = this.CreateDesignPropertyProjection(creator.GetPropertyInfo(p => ((IMonCommonOpcUaClientDevice)p).ReapplyingChanges));
            _updateMode = this.CreateDesignPropertyProjection(creator.GetPropertyInfo(p => ((IMonCommonOpcUaClientDevice)p).UpdateMode));
        }

        /// <summary>
        /// Status reported for values when communication fails; being sealed, every derived OPC UA
        /// device reports this same code.
        /// </summary>
        public sealed override MonRuntimeValueStatus DefaultBadCommStatus => (MonRuntimeValueStatus)unchecked((MonValueStatus)0x808D0000);

        public override MonRuntimeValueStatus TranslateExceptionToStatus(Exception error)
        {
            // An OPC UA service error already carries a status code, so it is wrapped directly;
            // any other exception gets the base translation.
            if (error is ServiceResultException)
            {
                return new MonRuntimeValueStatus(((ServiceResultException)error).StatusCode);
            }

            return base.TranslateExceptionToStatus(error);
        }

        public override string FeatureBase => "opcua-cli";

        /// <summary>
        /// Rethrows recognized session and transport failures as MonCommunicationException. Any
        /// other exception returns without throwing and is left to the caller, including a
        /// ServiceResultException whose status code is neither a TCP nor a channel error.
        /// </summary>
        public override void PollReadWriteErrorInterceptor(Exception x)
        {
            // A disposed session is reported with a fixed resource message and without
            // Reconnecting set, unlike keep-alive and TCP failures.
            if (x is ObjectDisposedException)
            {
                throw new MonCommunicationException(Resources.Error_MonOpcUaClientRuntimeDevice_Session_was_closed, x, true);
            }

            // A keep-alive failure keeps its own message, wraps the original exception and is
            // marked Reconnecting.
            if (x is MonKeepAliveException)
            {
                throw new MonCommunicationException(x.Message, x, true) { Reconnecting = true };
            }

            if (x is ServiceResultException e)
            {
                // TCP status codes are checked first, so a code that matches both checks is thrown
                // as a reconnecting failure.
                if (MonOpcUaClientUtils.IsTcpError(e.StatusCode))
                {
                    throw new MonCommunicationException(e.Message, x, true) { Reconnecting = true };
                }

                // Channel errors are rethrown with the server's message but without the
                // Reconnecting flag.
                if (MonOpcUaClientUtils.IsChannelError(e.StatusCode))
                {
                    throw new MonCommunicationException(e.Message, x, true);
                }
            }
        }

        protected override void FillProperties(MonRuntimeObjectPropertyCollection properties)
        {
            // Base properties come first, then the fourteen OPC UA settings in the same order the
            // constructor created them.
            base.FillProperties(properties);

            properties.Add(_publishingInterval);
            properties.Add(_maxNotificationsPerPublish);
            properties.Add(_keepAliveCount);
            properties.Add(_subscriptionPriority);
            properties.Add(_lifetimeCount);
            properties.Add(_sampleInterval);
            properties.Add(_queueSize);
            properties.Add(_discardOldest);
            properties.Add(_deadbandType);
            properties.Add(_deadbandValue);
            properties.Add(_dataChangeTrigger);
            properties.Add(_usedTimestamp);
            properties.Add(_reapplyingChanges);
            properties.Add(_updateMode);
        }


        protected override void UpdateSnapshotCore(TCreator creator, TDevice prevPrototype, TDevice curPrototype)
        {
            // Only curPrototype feeds the projections here; prevPrototype is used only by the base
            // implementation.
            base.UpdateSnapshotCore(creator, prevPrototype, curPrototype);

            _publishingInterval.UpdateValue(curPrototype.PublishingInterval);
            _maxNotificationsPerPublish.UpdateValue(curPrototype.MaxNotificationsPerPublish);
            _keepAliveCount.UpdateValue(curPrototype.KeepAliveCount);
            _subscriptionPriority.UpdateValue(curPrototype.SubscriptionPriority);
            _lifetimeCount.UpdateValue(curPrototype.LifetimeCount);

            _sampleInterval.UpdateValue(curPrototype.SampleInterval);
            _queueSize.UpdateValue(curPrototype.QueueSize);
            _discardOldest.UpdateValue(curPrototype.DiscardOldest);

            _deadbandType.UpdateValue(curPrototype.DeadbandType);
            _deadbandValue.UpdateValue(curPrototype.DeadbandValue);
            _dataChangeTrigger.UpdateValue(curPrototype.DataChangeTrigger);
            _usedTimestamp.UpdateValue(curPrototype.UsedTimestamp);
            _reapplyingChanges.UpdateValue(curPrototype.ReapplyingChanges);
            _updateMode.UpdateValue(curPrototype.UpdateMode);
        }

        protected override void RegisterServices(MonServiceAccessObject<IMonDeviceServiceBase> services)
        {
            base.RegisterServices(services);

            // Both services are built around this device instance and are registered after the
            // services the base adds.
            services.Register(new MonOpcUaObtainService<TDevice>(this));
            services.Register(new MonOpcUaWriteService<TDevice>(this));
        }
    }
}
