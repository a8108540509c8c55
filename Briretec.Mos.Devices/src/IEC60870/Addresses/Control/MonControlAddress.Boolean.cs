/*
 * Defines the Boolean IEC 60870 control address and the prototype that both captures it and
 * rebuilds it. GetKnownPrototype snapshots a live address through the prototype's internal copy
 * constructor. The prototype's CreateObject later builds a fresh address in the owning tag's
 * context and attaches it to that tag. A prototype built without an explicit ASDU defaults to
 * C_SC, and JSON loading goes through the private constructor. Equality adds an exact-type check
 * on top of the shared control-address comparison.
 */
using Briretec.Mos.Core;
using Briretec.Common.Utils;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Tags;
using Newtonsoft.Json;
using System;


// ReSharper disable RedundantAssignment

namespace Briretec.Mos.Devices.IEC60870.Addresses.Control
{
    public sealed class MonBooleanControlAddress : MonControlAddress<MonBooleanControlAddressPrototype>
    {
        /// <summary>
        /// Copies this address's ASDU type, timestamp flag, option and sub-option into a new
        /// prototype, using the given settings.
        /// </summary>
        public override MonBooleanControlAddressPrototype GetKnownPrototype(MonPrototypeSettings settings)
        {
            return new MonBooleanControlAddressPrototype(this, settings);
        }

        /// <summary>
        /// Always passes MonDataType.Boolean, so the data type cannot be chosen by the caller.
        /// </summary>
        internal MonBooleanControlAddress(IMonContext context, MonInstanceOptions options) : base(context, MonDataType.Boolean, options) { }
        private MonBooleanControlAddress(MonObjectStamp stamp, MonDataType dataType)
            : base(stamp, dataType) { }
    }
    public sealed class MonBooleanControlAddressPrototype : MonControlAddressPrototype<MonBooleanControlAddress>
    {
        #region Constructors
        public MonBooleanControlAddressPrototype(MonPrototypeSettings settings)
            : base(settings, MonControlASDUType.C_SC, MonDataType.Boolean) { }
        public MonBooleanControlAddressPrototype(MonPrototypeSettings settings, MonControlASDUType asdu)
            : base(settings, asdu, MonDataType.Boolean) { }
        internal MonBooleanControlAddressPrototype(MonBooleanControlAddress original, MonPrototypeSettings settings) : base(original, settings) { }
        [JsonConstructor]
        private MonBooleanControlAddressPrototype(IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings, MonDataType dataType)
            : base(childPrototypes, settings, dataType) { }
        #endregion

        #region Protected Members
        /// <summary>
        /// The tag takes ownership of the new address here; the settings themselves are copied
        /// afterwards by the base Fill.
        /// </summary>
        protected override MonBooleanControlAddress CreateObject(MonTag owner, MonSingleId newId, MonInstanceOptions options)
        {
            var newAddress = new MonBooleanControlAddress(owner.Context, options);
            // Registers the address on the owner under the prototype's DataType, which the
            // constructors fix to Boolean.
            owner.SetDataAddressCore(newAddress, DataType);
            return newAddress;
        }
        protected override void EqualsCore(IMonDataAddressPrototype prot, MonImmutableFalse trigger)
        {
            base.EqualsCore(prot, trigger);
            // The shared base check only needs the control-prototype interface. This line also
            // rejects other control kinds, so a DWord prototype with the same ASDU and options is
            // not equal.
            trigger.TurnOffIf(() => !(prot is MonBooleanControlAddressPrototype));
        }
        #endregion
    }
}
