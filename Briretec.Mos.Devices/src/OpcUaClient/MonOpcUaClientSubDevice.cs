/*
 * Defines the OPC UA subscription sub-device, which holds one editable setting, an integer
 * priority. When asked, it builds a new prototype of itself and a runtime subscription instance
 * through the runtime factory. It declares no sub-device types of its own, so nothing can be
 * nested beneath it.
 */
using System;
using System.ComponentModel;

using Briretec.Mos.Core;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.SubDevice;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Transactions;

using Briretec.Mos.Devices.Metadata;
using Briretec.Mos.Devices.OpcUaClient.Runtime;

namespace Briretec.Mos.Devices.OpcUaClient {
    [MonObjectMetadata(typeof( MonDeviceMetadata ), "OpcUaSubProperties", "FullOpcUaPropertiesOrder")]
    [DisplayName("OPC UA Subscription")]
    public sealed class MonOpcUaClientSubDevice : MonOpcUaClient<MonOpcUaClientPrimaryDevice, MonOpcUaClientSubDevicePrototype, IMonRuntimeOpcUaClientSubscriptionDevice>, IMonOpcUaClientSubDevice {
        /// <summary>
        /// Equals the zero an int field holds before any assignment, so _priority reads as this
        /// value until Priority is set.
        /// </summary>
        public const int DEFAULT_PRIORITY = 0;
        /// <summary>
        /// Shared with the DisplayName attribute on Priority, so the shown label and this constant
        /// cannot drift apart.
        /// </summary>
        public const string PRIORITY_DISPLAY_NAME = "Priority";

        /// <summary>
        /// Ties this backing field to the Priority property, so the aspect treats both as one
        /// setting.
        /// </summary>
        [MonAspectSettings( RelatedProperties = new [] { nameof( Priority ) } )]
        int _priority;

        protected MonOpcUaClientSubDevice( IMonContext context, MonTextId id, MonInstanceOptions options ) : base( context, id, options ) { }

        protected MonOpcUaClientSubDevice( MonTextId id, MonObjectStamp stamp, MonOpcUaClientSubDevice[] subDevices ) : base( id, stamp, subDevices ) { }
         
        /// <summary>
        /// Builds a new prototype bound to this instance on every call, using the given settings.
        /// </summary>
        public override MonOpcUaClientSubDevicePrototype GetKnownPrototype(MonPrototypeSettings settings) {
            return new MonOpcUaClientSubDevicePrototype(this, settings);
        }

        /// <summary>
        /// Returns an empty array, so no sub-device type may be added under a subscription.
        /// </summary>
        public override Type[] SubDeviceTypes {
            get { return Type.EmptyTypes; }
        }

        /// <summary>
        /// The factory picks the runtime implementation from the interface and this device type,
        /// passing this instance in.
        /// </summary>
        protected override IMonRuntimeOpcUaClientSubscriptionDevice GetRuntimeInstanceImpl() {
            return MonRuntimeFactory.CreateInstance<IMonRuntimeOpcUaClientSubscriptionDevice, MonOpcUaClientSubDevice>(this);
        }

        /// <summary>
        /// Setting Priority needs the Update Device permission.
        /// </summary>
        [MonPermission( MonDevicePermissions.UpdateDevice )]
        [MonCallerAccess( IsAllowed = true )]
        [DisplayName(PRIORITY_DISPLAY_NAME)]
        public int Priority { get => _priority; set => _priority = value; }
    }
}
