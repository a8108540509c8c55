/*
 * Prototype that builds float control addresses for IEC 60870 tags. Constructors fix the data type
 * to Float, except the JSON one, and pick the ASDU type. CreateObject makes the address in the
 * owning tag's context and attaches it to that tag. EqualsCore adds a type check on top of the
 * base comparison.
 */
using Briretec.Common.Utils;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Tags;
using Newtonsoft.Json;

namespace Briretec.Mos.Devices.IEC60870.Addresses.Control
{
    public sealed class MonFloatControlAddressPrototype : MonControlAddressPrototype<MonFloatControlAddress>
    {
        #region  Constructors

        /// <summary>
        /// Defaults the ASDU type to C_SE_FV, the short floating-point set-point command.
        /// </summary>
        public MonFloatControlAddressPrototype(MonPrototypeSettings settings) :
           base(settings, MonControlASDUType.C_SE_FV, MonDataType.Float)
        { }


        public MonFloatControlAddressPrototype(MonPrototypeSettings settings, MonControlASDUType asdu) :
            base(settings, asdu, MonDataType.Float)
        { }


        // Internal only for copying
        internal MonFloatControlAddressPrototype(MonFloatControlAddress original, MonPrototypeSettings settings) :
            base(original, settings)
        { }


        /// <summary>
        /// Newtonsoft.Json calls this, matching parameters to JSON properties by name, so dataType
        /// is read from the data, not forced to Float.
        /// </summary>
        [JsonConstructor]
        private MonFloatControlAddressPrototype(IMonObjectPrototype[] childPrototypes,
                                                 MonPrototypeSettings settings,
                                                 MonDataType dataType
                                                 ) :
            base(childPrototypes, settings, dataType)
        { }

        #endregion


        // Implementations 

        protected override MonFloatControlAddress CreateObject(MonTag owner, MonSingleId newId, MonInstanceOptions options)
        {

            var obj = new MonFloatControlAddress(owner.Context, options);
            // Attaches the new address to the owner using this prototype's DataType.
            owner.SetDataAddressCore(obj, DataType);

            return (obj);
        }


        protected override void EqualsCore(IMonDataAddressPrototype prot, MonImmutableFalse trigger)
        {
            base.EqualsCore(prot, trigger);
            // A null prot or another prototype class turns the trigger off, even when the base
            // comparison passed.
            trigger.TurnOffIf(() => (prot is MonFloatControlAddressPrototype) == false);

        }

    }
}
