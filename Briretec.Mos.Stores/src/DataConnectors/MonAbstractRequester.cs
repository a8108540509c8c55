/*
 * Defines the shared base for connector requester devices. It holds mapping settings for priority,
 * status and timestamp columns, time zone and timestamp options, each exposed as a public property
 * with permission, caller-access and display attributes. Each public property simply reads and
 * writes a private auto-property whose MonAspectSettings attribute names the public property it
 * backs. The constructor that takes a context fills the timestamp name and options from abstract
 * defaults that each concrete connector supplies. Address checking and parsing both depend on the
 * subclass's ConnectorType, so the same base serves every connector kind.
 */
using System;
using System.ComponentModel;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.SubDevice;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Stores.DataConnectors.Addresses;
using Briretec.Mos.Stores.DataConnectors.Validation;
using Briretec.Mos.Stores.Metadata;

namespace Briretec.Mos.Stores.DataConnectors
{
    [MonObjectMetadata(typeof(MonConnectorMetadata), "AbstractRequestProperties")]
    public abstract class MonAbstractRequester<TOwner, TRuntime, TPrototype, TAddress> :
        MonCapacityDevice<TOwner, TRuntime, TPrototype, MonDatabaseChannelDeviceCollection, IMonSubDevice, TAddress>,
        IMonAbstractRequester, IMonCommonAbstractRequester
        where TOwner : IMonAbstractConnectorChannel
        where TRuntime : IMonRuntimeDeviceBase
        where TPrototype : IMonAbstractRequesterPrototype
        where TAddress : IMonConnectorAddress
    {
        /// <summary>
        /// Used as both the DisplayName and the MonBlankValidation label of StatusName, so the two
        /// always refer to the property by the same text.
        /// </summary>
        private const string STATUS_DISPLAY_NAME = "Status Column";
        public const string TIMESTAMP_DISPLAY_NAME = "Timestamp Column";
        public const string TIMESTAMP_TZ_DISPLAY_NAME = "Timestamp Time Zone";
        public const string TIMESTAMP_OPTIONS_DISPLAY_NAME = "Timestamp Options";

        /// <summary>
        /// Supplied by each concrete connector and read only by the context constructor to seed
        /// TimestampName.
        /// </summary>
        protected abstract string DefaultTimestampName { get; }

        [MonIgnoreMetadata] public abstract MonConnectorType ConnectorType { get; }

        /// <summary>
        /// Supplied by each concrete connector and read only by the context constructor to seed
        /// TimestampOptions.
        /// </summary>
        protected abstract MonTimestampOptions DefaultTimestampOptions { get; }

        protected MonAbstractRequester(IMonContext context, MonTextId id, MonInstanceOptions options) : base(context,
            id, options)
        {
            // These are virtual calls made from the base constructor, before any derived
            // constructor body runs, so the overrides must not depend on fields that a derived
            // constructor assigns.
            TimestampName = DefaultTimestampName;
            TimestampOptions = DefaultTimestampOptions;
        }

        /// <summary>
        /// Unlike the context constructor, this one does not apply DefaultTimestampName or
        /// DefaultTimestampOptions.
        /// </summary>
        protected MonAbstractRequester(MonTextId id, MonObjectStamp stamp, IMonSubDevice[] subDevices) : base(id,
            stamp, subDevices)
        {
        }

        /// <summary>
        /// Accepts an address only if it is a connector address whose type matches this device's
        /// ConnectorType.
        /// </summary>
        public override bool IsSupportedAddress(IMonDataAddressBase address)
        {
            // For example, an address of another connector type, or one that is not a connector
            // address at all, is rejected here before any other check.
            if (!(address is IMonCommonSpecificConnectorAddress conAddress) ||
                conAddress.ConnectorType != ConnectorType)
                return false;

            // A matching variable address is accepted only when the device is a custom template. A
            // matching address that is not a variable address is always accepted.
            return !(conAddress is IMonVariableAddress) || this.IsCustomTemplate();
        }

        /// <summary>
        /// Sealed so that every subclass parses addresses with the parser registered for its
        /// ConnectorType rather than its own logic.
        /// </summary>
        protected sealed override IMonDataAddressPrototype ParseAddressCore(string str,
            MonPrototypeSettings settings)
        {
            return MonConnectorAddressParser.Get(ConnectorType).Parse(str, settings);
        }

        protected override int DefaultRequestTimeout => 5000;

        /// <summary>
        /// Returns an empty array, so this device type declares no sub-device types.
        /// </summary>
        public override Type[] SubDeviceTypes => Array.Empty<Type>();

        [MonPermission(MonDevicePermissions.UpdateDevice), MonCallerAccess(IsAllowed = true)]
        [DisplayName("Priority"),
         Category("General"),
         MonSubCategory("Main")]
        public int Priority
        {
            get => _priority;
            set => _priority = value;
        }

        [DisplayName("Status Usage"), MonCallerAccess(IsAllowed = true),
         MonPermission(MonDevicePermissions.UpdateDevice),
         Category("General"),
         MonSubCategory("Mapping")]
        public MonStatusUsage StatusUsage
        {
            get => _statusUsage;
            set => _statusUsage = value;
        }

        [DisplayName(STATUS_DISPLAY_NAME), MonCallerAccess(IsAllowed = true),
         MonPermission(MonDevicePermissions.UpdateDevice),
         MonBlankValidation(STATUS_DISPLAY_NAME),
         Category("General"),
         MonSubCategory("Mapping")]
        public string StatusName
        {
            get => _statusName;
            set => _statusName = value;
        }

        [DisplayName("Timestamp Usage"), MonCallerAccess(IsAllowed = true),
         MonPermission(MonDevicePermissions.UpdateDevice),
         Category("General"),
         MonSubCategory("Mapping")]
        public MonTimestampUsage TimestampUsage
        {
            get => _timestampUsage;
            set => _timestampUsage = value;
        }

        [DisplayName(TIMESTAMP_DISPLAY_NAME), MonCallerAccess(IsAllowed = true),
         MonPermission(MonDevicePermissions.UpdateDevice),
         MonBlankValidation(TIMESTAMP_DISPLAY_NAME),
         Category("General"),
         MonSubCategory("Mapping")]
        public virtual string TimestampName
        {
            get => _timestampName;
            set => _timestampName = value;
        }

        [DisplayName(TIMESTAMP_TZ_DISPLAY_NAME), MonCallerAccess(IsAllowed = true),
         MonPermission(MonDevicePermissions.UpdateDevice),
         MonBlankValidation(TIMESTAMP_TZ_DISPLAY_NAME),
         Category("General"),
         MonSubCategory("Mapping")]
        public virtual string TimestampTimeZone
        {
            get => _timestampTimeZone;
            set => _timestampTimeZone = value;
        }

        [DisplayName(TIMESTAMP_OPTIONS_DISPLAY_NAME), MonCallerAccess(IsAllowed = true),
         MonPermission(MonDevicePermissions.UpdateDevice),
         MonTimestampModeValidation(TIMESTAMP_OPTIONS_DISPLAY_NAME),
         Category("General"),
         MonSubCategory("Mapping")]
        public MonTimestampOptions TimestampOptions
        {
            get => _timestampOptions;
            set => _timestampOptions = value;
        }

        /// <summary>
        /// Backing store for Priority, starting at 0. The attribute ties it to the public property
        /// it serves.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[] {nameof(Priority)})]
        private int _priority { get; set; } = 0;

        [MonAspectSettings(RelatedProperties = new[] {nameof(StatusUsage)})]
        private MonStatusUsage _statusUsage { get; set; }

        /// <summary>
        /// Starting value of StatusName until a caller sets another.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[] {nameof(StatusName)})]
        private string _statusName { get; set; } = "sample_status";

        [MonAspectSettings(RelatedProperties = new[] {nameof(TimestampUsage)})]
        private MonTimestampUsage _timestampUsage { get; set; }

        [MonAspectSettings(RelatedProperties = new[] {nameof(TimestampName)})]
        private string _timestampName { get; set; } // Determined by the connector, don't change this

        /// <summary>
        /// Holds an IANA time zone id and defaults to UTC. The blank validation on
        /// TimestampTimeZone applies to the public property that reads this value.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[] {nameof(TimestampTimeZone)})]
        private string _timestampTimeZone { get; set; } = "Etc/UTC";

        [MonAspectSettings(RelatedProperties = new[] {nameof(TimestampOptions)})]
        private MonTimestampOptions _timestampOptions { get; set; } // Determined by the connector, don't change this
    }
}
