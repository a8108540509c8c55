/*
 * Turns an IEC 60870 device's design-time settings for time sync, GI, CI, common address, reads
 * and test into runtime properties, and wires in the IEC-specific services. The constructor builds
 * one projected property per setting from the creator. FillProperties publishes these properties
 * after the base ones, and UpdateSnapshotCore pushes the current prototype's values into them
 * whenever a snapshot is applied. Polling errors are wrapped as communication exceptions only when
 * the channel check on MonRuntimeIEC104PrimaryDevice passes. The registered time zone service
 * resolves a device's zone from its prototype's DeviceTimeZone value.
 */
using System;
using System.Net.Sockets;
using System.Security.Authentication;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Devices.IEC60870;
using Briretec.Mos.Devices.IEC60870.Addresses;
using Briretec.Mos.Devices.IEC60870.CS104;
using Briretec.Mos.Devices.Runtime.IEC60870.CS104;
using Briretec.Mos.Devices.Runtime.IEC60870.Driver;
using Briretec.Mos.Devices.Runtime.IEC60870.Obtainers;
using Briretec.Mos.Devices.Runtime.IEC60870.Services;

namespace Briretec.Mos.Devices.Runtime.IEC60870
{
    #region Class

    /// <summary>
    /// Defines runtime instance of IEC60870-5-104.
    /// </summary>
    /// <typeparam name="TDevice">IEC60870 type prototype device</typeparam>
    /// <typeparam name="TDevicePrototype"> IEC-104 device design time Prototype</typeparam>
    /// <typeparam name="TDriverBundle">IEC-104 driver called bundle</typeparam>
    public abstract class MonIEC60870RuntimeDevice<TDevice, TDevicePrototype, TDriverBundle> : MonRuntimeDeviceBase<TDevice, TDevicePrototype,
        IMonIOADataAddressPrototype, MonIEC60870Obtainer<TDriverBundle, TDevicePrototype>, TDriverBundle>
         where TDevice : IMonIEC60870Device, IMonDeviceBase where TDevicePrototype : IMonIEC104DevicePrototype where TDriverBundle : MonIEC60870DriverBundle
    {
        #region Fields

        /// <summary>
        /// Defines time sync options.
        /// </summary>
        private readonly MonRuntimeSimpleDesignProperty _timeSyncMode;

        /// <summary>
        /// Like _timeSyncMode, each field below holds one projection. Each is created once in the
        /// constructor, added in FillProperties and refreshed in UpdateSnapshotCore, so adding a
        /// setting means touching all three places.
        /// </summary>
        private readonly MonRuntimeSimpleDesignProperty _timeSyncInterval;

        private readonly MonRuntimeSimpleDesignProperty _timeSyncInitialization;

        private readonly MonRuntimeSimpleDesignProperty _deviceTimeZone;

        private readonly MonRuntimeSimpleDesignProperty _giInterval;

        private readonly MonRuntimeSimpleDesignProperty _giMode;

        private readonly MonRuntimeSimpleDesignProperty _giInitialization;

        private readonly MonRuntimeSimpleDesignProperty _ciMode;

        private readonly MonRuntimeSimpleDesignProperty _ciInterval;

        private readonly MonRuntimeSimpleDesignProperty _ciInitialization;

        private readonly MonRuntimeSimpleDesignProperty _commonAddress;

        private readonly MonRuntimeSimpleDesignProperty _enableReads;

        private readonly MonRuntimeSimpleDesignProperty _testInterval;

        private readonly MonRuntimeSimpleDesignProperty _testMode;

        #endregion//fields

        #region Constructor

        /// <summary>
        /// Initializes new instance of IEC60870-5-104 runtime instance.
        /// </summary>
        /// <param name="creator">device creator</param>
        protected MonIEC60870RuntimeDevice(TDevice creator) : base(creator)
        {
            // Each projection is bound to this runtime object and to the creator property chosen
            // by the lambda. The cast to IMonCommonIEC60870Device only selects which setting backs
            // the projection.
            _timeSyncMode = MonMosUtils.CreateDesignPropertyProjection(
                this, MonLambdaUtils.GetPropertyInfo(creator,
                f => ((IMonCommonIEC60870Device) f).TimeSyncMode));

            _timeSyncInterval = MonMosUtils.CreateDesignPropertyProjection(
                this, MonLambdaUtils.GetPropertyInfo(creator,
                f => ((IMonCommonIEC60870Device) f).TimeSyncInterval));

            _deviceTimeZone = MonMosUtils.CreateDesignPropertyProjection(
                this, MonLambdaUtils.GetPropertyInfo(creator,
                f => ((IMonCommonIEC60870Device) f).DeviceTimeZone));

            _timeSyncInitialization = MonMosUtils.CreateDesignPropertyProjection(
                this, MonLambdaUtils.GetPropertyInfo(creator,
                f => ((IMonCommonIEC60870Device) f).TimeSyncInitialization));

            _giInterval = MonMosUtils.CreateDesignPropertyProjection(
                this, MonLambdaUtils.GetPropertyInfo(creator,
                f => ((IMonCommonIEC60870Device) f).GIInterval));

            _giMode = MonMosUtils.CreateDesignPropertyProjection(
                this, MonLambdaUtils.GetPropertyInfo(creator, f => ((IMonCommonIEC60870Device) f).GIMode));

            _giInitialization = MonMosUtils.CreateDesignPropertyProjection(
                this, MonLambdaUtils.GetPropertyInfo(creator, f => ((IMonCommonIEC60870Device) f).GIInitialization));

            _ciInterval = MonMosUtils.CreateDesignPropertyProjection(
                this, MonLambdaUtils.GetPropertyInfo(creator, f => ((IMonCommonIEC60870Device) f).CIInterval));

            _ciMode = MonMosUtils.CreateDesignPropertyProjection(
                this, MonLambdaUtils.GetPropertyInfo(creator, f => ((IMonCommonIEC60870Device) f).CIMode));

            _ciInitialization = MonMosUtils.CreateDesignPropertyProjection(
                this, MonLambdaUtils.GetPropertyInfo(creator, f => ((IMonCommonIEC60870Device) f).CIInitialization));

            _commonAddress = MonMosUtils.CreateDesignPropertyProjection(
                this, MonLambdaUtils.GetPropertyInfo(creator, f => ((IMonCommonIEC60870Device) f).CommonAddress));

            _enableReads = MonMosUtils.CreateDesignPropertyProjection(
                this, MonLambdaUtils.GetPropertyInfo(creator, f => ((IMonCommonIEC60870Device) f).EnableReads));

            _testInterval = MonMosUtils.CreateDesignPropertyProjection(
                this, MonLambdaUtils.GetPropertyInfo(creator, f => ((IMonCommonIEC60870Device) f).TestInterval));

            _testMode = MonMosUtils.CreateDesignPropertyProjection(
                this, MonLambdaUtils.GetPropertyInfo(creator, f => ((IMonCommonIEC60870Device) f).TestMode));
        }

        #endregion//constructor

        #region Overrides

        /// <summary>
        /// Publishes the projections that the constructor built; it relies on those fields already
        /// being non-null.
        /// </summary>
        protected override void FillProperties(MonRuntimeObjectPropertyCollection properties)
        {
            // The base properties go in first, so the IEC settings follow them in the collection.
            base.FillProperties(properties);

            // The order of these Add calls sets the order of the settings in the collection.
            // _deviceTimeZone comes before _timeSyncInitialization here, even though the fields
            // are declared in a different order.
            properties.Add(_timeSyncMode);
            properties.Add(_timeSyncInterval);
            properties.Add(_deviceTimeZone);
            properties.Add(_timeSyncInitialization);
            properties.Add(_giInterval);
            properties.Add(_giMode);
            properties.Add(_giInitialization);
            properties.Add(_ciInterval);
            properties.Add(_ciMode);
            properties.Add(_ciInitialization);
            properties.Add(_commonAddress);
            properties.Add(_enableReads);
            properties.Add(_testInterval);
            properties.Add(_testMode);
        }

        /// <summary>
        /// Every IEC 60870 setting added in FillProperties takes its value from the new prototype.
        /// </summary>
        protected override void UpdateSnapshotCore(TDevice creator, TDevicePrototype prevPrototype, TDevicePrototype curPrototype)
        {
            // The base snapshot state is updated before the IEC-specific values are refreshed.
            base.UpdateSnapshotCore(creator, prevPrototype, curPrototype);

            // Only curPrototype is read and prevPrototype is never compared. Every setting is
            // therefore re-pushed on each snapshot, even when its value is unchanged.
            _timeSyncMode.UpdateValue(curPrototype.TimeSyncMode);
            _timeSyncInterval.UpdateValue(curPrototype.TimeSyncInterval);
            _deviceTimeZone.UpdateValue(curPrototype.DeviceTimeZone);
            _timeSyncInitialization.UpdateValue(curPrototype.TimeSyncInitialization);
            _giInterval.UpdateValue(curPrototype.GIInterval);
            _giMode.UpdateValue(curPrototype.GIMode);
            _giInitialization.UpdateValue(curPrototype.GIInitialization);
            _ciInterval.UpdateValue(curPrototype.CIInterval);
            _ciMode.UpdateValue(curPrototype.CIMode);
            _ciInitialization.UpdateValue(curPrototype.CIInitialization);
            _commonAddress.UpdateValue(curPrototype.CommonAddress);
            _enableReads.UpdateValue(curPrototype.EnableReads);
            _testInterval.UpdateValue(curPrototype.TestInterval);
            _testMode.UpdateValue(curPrototype.TestMode);
        }

        /// <summary>
        /// Converts transport and parsing failures into MonCommunicationException; any exception
        /// type not listed below passes through without being rethrown here.
        /// </summary>
        public override void PollReadWriteErrorInterceptor(Exception x)
        {
            // The outcome depends on the channel type. On the MonRuntimeIEC104PrimaryDevice path,
            // matching exceptions are wrapped; on every other path, all exceptions are rejected.
            if (Gcs.IsChannel<MonRuntimeIEC104PrimaryDevice>())
            {
                // An exception matches if its own type is one of those listed, or if its direct
                // InnerException is a SocketException. For example, a wrapper around a
                // SocketException matches even though its outer type is not listed.
                if (x is ConnectionException || x is InvalidOperationException ||
                    x is SocketException || x is TimeoutException
                    || x is System.IO.IOException || x is ASDUParsingException
                    || x is AuthenticationException || (x.InnerException is SocketException))
                {
                    // The original exception is kept as the inner exception, the message is left
                    // empty and the flag is passed as true.
                    throw new MonCommunicationException(string.Empty, x, true);
                }
            }
            else
            {
                // On this path every exception becomes NotSupportedException, including socket and
                // timeout failures that would be wrapped on the primary-device path.
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// The fixed feature identifier for this device family.
        /// </summary>
        public override string FeatureBase => "iec104-cli";

        /// <summary>
        /// Creates new async operation service.
        /// </summary>
        /// <returns>async operation service</returns>
        protected override IMonAsyncOperationService CreateAsyncOperationService()
        {
            // Unsolicited messages are handled by a service that receives this device as its owner
            // and is typed by the device prototype.
            return new MonIec60870UnsolicitedMessageService<TDevicePrototype>(this);
        }

        protected override void RegisterServices(MonServiceAccessObject<IMonDeviceServiceBase> services)
        {
            // Base services are registered first; the time zone, obtain and address validation
            // services are added after them.
            base.RegisterServices(services);

            //services
            services.Register(new MonIec60870TimeZoneService<TDevicePrototype>(this));
            // The obtain service takes the same generic arguments as the obtainer type used in the
            // base class declaration.
            services.Register(new MonIec60870ObtainService<TDriverBundle, TDevicePrototype>(this));
            // The explicit cast throws InvalidCastException at registration if this runtime device
            // does not implement IMonRuntimeDevice<IMonIEC60870DevicePrototype>.
            services.Register(new MonIec60870AddressValidationService((IMonRuntimeDevice<IMonIEC60870DevicePrototype>) this));
        }
        #endregion//overrides
    }

    #endregion//class
}
