/*
 * Holds three private settings fields for the Modbus device, each tagged with MonAspectSettings to
 * name the property it relates to.
 */
using Briretec.Mos.Core;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.SubDevice;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Devices.Modbus.Addresses;

namespace Briretec.Mos.Devices.Modbus
{
    public abstract partial class MonModbusDevice<TParent, TRTObject, TPrototype, TSubDeviceCollection, TSubDevice>
        : MonDeviceBase<TParent, TRTObject, TPrototype, TSubDeviceCollection, TSubDevice, MonModbusDataAddress>,
        IMonModbusDeviceInternal, IMonModbusDevice
        where TParent : IMonTrackingObject, IMonContextDependent
        where TRTObject : IMonRuntimeDeviceBase
        where TPrototype : IMonDevicePrototype
        where TSubDeviceCollection : MonOrderedObjectContainer<MonTextId, IMonSubDevice, IMonDeviceBase>
        where TSubDevice : IMonSubDevice
    {
        /// <summary>
        /// The related property is named by a string literal, so renaming UseWriteBitmask means
        /// editing this string by hand.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new string[] { "UseWriteBitmask" })]
        private bool _useWriteBitmask;

        /// <summary>
        /// As above, this string literal must stay in step with the UseZeroBasedAddressing property
        /// name.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new string[] { "UseZeroBasedAddressing" })]
        private bool _useZeroBasedAddressing;

        /// <summary>
        /// nameof lets the compiler check this property reference, so a rename of CodePage carries
        /// through.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new string[] { nameof(CodePage) })]
        private int _codePage;
    }
}
