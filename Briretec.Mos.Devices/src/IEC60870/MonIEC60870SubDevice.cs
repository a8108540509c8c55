/*
 * Abstract base for IEC 60870 sub-devices that adds an editable Priority to the shared device
 * base. It reports an empty list of child sub-device types. Its owning collection type is fixed as
 * MonIEC60870SubDeviceCollection.
 */
using System;
using System.ComponentModel;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.SubDevice;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Devices.IEC60870.Runtime;
using Briretec.Mos.Devices.Metadata;
using Briretec.Mos.Core.Properties;


namespace Briretec.Mos.Devices.IEC60870
{
    [MonObjectMetadata(typeof (MonDeviceMetadata), "Iec60870SubProperties")]
    public abstract class MonIEC60870SubDevice<TPrimary, TPrototype, TRuntime> :
        MonIEC60870Device
            <TPrimary, TRuntime, TPrototype, MonIEC60870SubDeviceCollection, IMonIEC60870SubDevice>,
        IMonIEC60870SubDevice
        where TPrimary : IMonIEC60870PrimaryDevice
        where TPrototype : IMonIEC60870SubDevicePrototype
        where TRuntime : IMonRuntimeIEC60870SubDevice
    {
        /// <summary>
        /// Equals the value _priority holds after construction, since neither constructor assigns
        /// the field.
        /// </summary>
        public const int DEFAULT_PRIORITY = 0;

        #region Constructors
        protected MonIEC60870SubDevice(IMonContext context, MonTextId id, MonInstanceOptions options)
            : base(context, id, options)
        {
        }

        /// <summary>
        /// Passes the id, stamp and sub-device array to the base unchanged.
        /// </summary>
        protected MonIEC60870SubDevice(MonTextId id, MonObjectStamp stamp, IMonIEC60870SubDevice[] subDevices)
            : base(id, stamp, subDevices)
        {
        }
        #endregion

        #region Overrides

        /// <summary>
        /// An empty type array offers no allowed child sub-device types for this device.
        /// </summary>
        public override Type[] SubDeviceTypes
        {
            get { return Type.EmptyTypes; }
        }
        #endregion

        #region Fields
        /// <summary>
        /// Links this backing field to the Priority property through its aspect settings.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[] { "Priority" })]
        int _priority;
        #endregion

        #region Properties

        /// <summary>
        /// Editing Priority is governed by the Update Device permission; the getter and setter
        /// perform no range check.
        /// </summary>
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [MonCallerAccess(IsAllowed = true)]
        [DisplayName("Priority")]
        [Category("General")]
        [MonSubCategory("Main")]
        public int Priority
        {
            get { return _priority; }
            set { _priority = value; }
        }
        #endregion
    }
}
