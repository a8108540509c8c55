/*
 * Defines the DWord IEC 60870 control address and its prototype, following the same
 * capture-and-rebuild pattern as the other control kinds. GetKnownPrototype snapshots an existing
 * address into a prototype. CreateObject makes a new address in the owner tag's context and
 * registers it on that tag under the prototype's data type. A prototype created without an
 * explicit ASDU defaults to C_BO. Two prototypes compare equal only when both are DWord control
 * prototypes with matching settings.
 */
using Briretec.Mos.Core;
using Briretec.Common.Utils;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Tags;
using Newtonsoft.Json;


// ReSharper disable RedundantAssignment

namespace Briretec.Mos.Devices.IEC60870.Addresses.Control
{
    public sealed class MonDWordControlAddress : MonControlAddress<MonDWordControlAddressPrototype>
    {
        public override MonDWordControlAddressPrototype GetKnownPrototype(MonPrototypeSettings settings)
        {
            return new MonDWordControlAddressPrototype(this, settings);
        }

        /// <summary>
        /// The data type is fixed to MonDataType.DWord whichever caller creates the address.
        /// </summary>
        internal MonDWordControlAddress(IMonContext context, MonInstanceOptions options) : base(context, MonDataType.DWord, options) { }
        private MonDWordControlAddress(MonObjectStamp stamp, MonDataType dataType)
            : base(stamp, dataType) { }
    }
    public sealed class MonDWordControlAddressPrototype : MonControlAddressPrototype<MonDWordControlAddress>
    {
        #region Constructors
        /// <summary>
        /// Defaults the ASDU to C_BO. Option, sub-option and timestamp flag keep their default
        /// values until they are set.
        /// </summary>
        public MonDWordControlAddressPrototype(MonPrototypeSettings settings)
            : base(settings, MonControlASDUType.C_BO, MonDataType.DWord) { }
        public MonDWordControlAddressPrototype(MonPrototypeSettings settings, MonControlASDUType asdu)
            : base(settings, asdu, MonDataType.DWord) { }
        internal MonDWordControlAddressPrototype(MonDWordControlAddress original, MonPrototypeSettings settings) : base(original, settings) { }
        [JsonConstructor]
        private MonDWordControlAddressPrototype(IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings, MonDataType dataType)
            : base(childPrototypes, settings, dataType) { }
        #endregion

        #region Protected Members
        /// <summary>
        /// The address comes from the owner's context, and the prototype's settings are applied
        /// afterwards by the base Fill.
        /// </summary>
        protected override MonDWordControlAddress CreateObject(MonTag owner, MonSingleId newId, MonInstanceOptions options)
        {
            var newAddress = new MonDWordControlAddress(owner.Context, options);
            owner.SetDataAddressCore(newAddress, DataType);
            return newAddress;
        }
        protected override void EqualsCore(IMonDataAddressPrototype prot, MonImmutableFalse trigger)
        {
            base.EqualsCore(prot, trigger);
            // Narrows equality to this exact prototype class, because the base comparison accepts
            // any control prototype.
            trigger.TurnOffIf(() => !(prot is MonDWordControlAddressPrototype));
        }
        #endregion
    }
}
