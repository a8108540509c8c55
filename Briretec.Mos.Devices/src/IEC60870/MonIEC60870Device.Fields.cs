using Briretec.Mos.Core;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.SubDevice;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Devices.IEC60870.Addresses;
using Briretec.Mos.Devices.IEC60870.Runtime;

namespace Briretec.Mos.Devices.IEC60870
{
    /// <summary>
    /// Base class for all IEC 60870 protocol master role devices.
    /// </summary>
    /// <typeparam name="TParent">the Parent obejct.</typeparam>
    /// <typeparam name="TRTObject">the runtime object.</typeparam>
    /// <typeparam name="TPrototype">The type of the prototype.</typeparam>
    /// <typeparam name="TSubDeviceCollection">The type of the sub device collection.</typeparam>
    /// <typeparam name="TSubDevice">The type of the sub device.</typeparam>
    public abstract partial class MonIEC60870Device<TParent, TRTObject, TPrototype, TSubDeviceCollection, TSubDevice> : MonEventDevice<TParent, TRTObject, TPrototype, TSubDeviceCollection, TSubDevice, IMonIOADataAddress>, IMonIEC60870Device
       where TParent : IMonTrackingObject, IMonContextDependent
       where TRTObject : IMonRuntimeIEC60870Device
       where TPrototype : IMonIEC60870DevicePrototype
       where TSubDeviceCollection : MonOrderedObjectContainer<MonTextId, IMonSubDevice, IMonDeviceBase>
       where TSubDevice : IMonIEC60870SubDevice
    {
        /// <summary>
        /// Gets or sets the time sync initialization.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new string[] { "TimeSyncInitialization" })]
        private MonIEC60870Initialization _timeSyncInitialization
        {
            // The aspect attribute links this private accessor to the public
            // TimeSyncInitialization property, so reads and writes here are reported under that
            // name for change tracking; renaming the public property without updating the string
            // breaks the link silently.
            get => timeSyncInitializationData;

            // Assigns the backing field directly; no range or null check is made here, so any
            // validation must happen before this setter is reached.
            set => timeSyncInitializationData = value;
        }

        /// <summary>
        /// Gets or sets the interval between the successive general interrogations.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new string[] { "GIInterval" })]
        private int _giInterval
        {
            // Interval value is stored as given; zero or negative values are not rejected in this
            // accessor.
            get => giIntervalValue;

            set => giIntervalValue = value;
        }

        /// <summary>
        /// Gets or sets the mode for general interrogation.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new string[] { "GIMode" })]
        private MonIEC60870Schedule _giMode
        {
            // Changes to the GI mode are tracked under "GIMode", so the string must match the
            // public property name exactly.
            get => giModeSchedule;

            set => giModeSchedule = value;
        }

        /// <summary>
        /// Gets or sets the GI initialization settings.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new string[] { "GIInitialization" })]
        private MonIEC60870Initialization _giInitialization
        {
            get => giInitializationData;

            set => giInitializationData = value;
        }

        /// <summary>
        /// Gets or sets the interval between the successive counter interrogations.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new string[] { "CIInterval" })]
        private int _ciInterval
        {
            // Same rule as the GI interval: the counter interrogation interval is stored unchecked
            // and tracked under "CIInterval".
            get => ciIntervalValue;

            set => ciIntervalValue = value;
        }

        /// <summary>
        /// Gets or sets the mode for counter interrogation.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new string[] { "CIMode" })]
        private MonIEC60870Schedule _ciMode
        {
            get => ciModeSchedule;

            set => ciModeSchedule = value;
        }

        /// <summary>
        /// Gets or sets the CI initialization settings.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new string[] { "CIInitialization" })]
        private MonIEC60870Initialization _ciInitialization
        {
            get => ciInitializationData;

            set => ciInitializationData = value;
        }

        /// <summary>
        /// Gets or sets the common (destination) address.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new string[] { "CommonAddress" })]
        private int _commonAddress
        {
            // The common address is kept as a plain int; this accessor does not limit it to the
            // address range the protocol allows.
            get => commonAddressValue;

            set => commonAddressValue = value;
        }

        /// <summary>
        /// Gets or sets if the background read is enabled.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new string[] { "EnableReads" })]
        private bool _enableReads
        {
            // Tracked under "EnableReads"; toggling this flag only changes the stored value here.
            get => enableReadsFlag;

            set => enableReadsFlag = value;
        }
    }
}
