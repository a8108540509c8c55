/*
 * Defines the Short IEC 60870 control address and its prototype. Despite the class name, both the
 * address and the prototype use MonDataType.Int. GetKnownPrototype copies an address's control
 * settings into a prototype. CreateObject reverses that: it builds an address in the owner tag's
 * context and registers it on the tag. A prototype created without an explicit ASDU defaults to
 * C_SE_SV, and equality requires the exact Short prototype type.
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
    public sealed class MonShortControlAddress : MonControlAddress<MonShortControlAddressPrototype>
    {
        public override MonShortControlAddressPrototype GetKnownPrototype(MonPrototypeSettings settings)
        {
            return new MonShortControlAddressPrototype(this, settings);
        }

        /// <summary>
        /// Registered as MonDataType.Int, the same type the prototype constructors pass.
        /// </summary>
        internal MonShortControlAddress(IMonContext context, MonInstanceOptions options) : base(context, MonDataType.Int, options) { }
        private MonShortControlAddress(MonObjectStamp stamp, MonDataType dataType)
            : base(stamp, dataType) { }
    }
    public sealed class MonShortControlAddressPrototype : MonControlAddressPrototype<MonShortControlAddress>
    {
        #region Constructors
        /// <summary>
        /// Defaults the ASDU to C_SE_SV; any other control ASDU can be supplied through the
        /// two-argument overload.
        /// </summary>
        public MonShortControlAddressPrototype(MonPrototypeSettings settings)
            : base(settings, MonControlASDUType.C_SE_SV, MonDataType.Int) { }
        public MonShortControlAddressPrototype(MonPrototypeSettings settings, MonControlASDUType asdu)
            : base(settings, asdu, MonDataType.Int) { }
        internal MonShortControlAddressPrototype(MonShortControlAddress original, MonPrototypeSettings settings) : base(original, settings) { }
        [JsonConstructor]
        private MonShortControlAddressPrototype(IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings, MonDataType dataType)
            : base(childPrototypes, settings, dataType) { }
        #endregion

        #region Protected Members
        protected override MonShortControlAddress CreateObject(MonTag owner, MonSingleId newId, MonInstanceOptions options)
        {
            var newAddress = new MonShortControlAddress(owner.Context, options);
            // Attaches the address to the owner tag using the prototype's Int data type.
            owner.SetDataAddressCore(newAddress, DataType);
            return newAddress;
        }
        protected override void EqualsCore(IMonDataAddressPrototype prot, MonImmutableFalse trigger)
        {
            base.EqualsCore(prot, trigger);
            // Rejects prototypes of other control kinds that share the same ASDU and option
            // values.
            trigger.TurnOffIf(() => !(prot is MonShortControlAddressPrototype));
        }
        #endregion
    }
}
