/*
 * Defines the prototype for monitor addresses that read the quality part of an information object.
 * New prototypes use the Byte data type and the Quality option. Each constructor hands its values
 * to the monitor base, which keeps the ASDU type, option and read mode and compares and hashes on
 * them. This class adds an exact-type check to equality. CreateObject binds a new quality address
 * to its tag.
 */
#region

using Briretec.Common.Utils;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Tags;

#endregion

namespace Briretec.Mos.Devices.IEC60870.Addresses.Monitor
{
    public sealed class MonQualityMonitorAddressPrototype:
        MonMonitorDataAddressPrototype<MonQualityMonitorAddress>
    {
        /// <summary>
        /// With no ASDU type given, the default is M_SP.
        /// </summary>
        public MonQualityMonitorAddressPrototype(MonPrototypeSettings settings):
            base(System.Array.Empty<IMonObjectPrototype>(), settings, MonDataType.Byte, MonMonitorASDUType.M_SP, MonMonitorASDUOption.Quality)
        {
        }

        public MonQualityMonitorAddressPrototype(MonPrototypeSettings settings, MonMonitorASDUType asduType) :
            base(System.Array.Empty<IMonObjectPrototype>(), settings, MonDataType.Byte, asduType, MonMonitorASDUOption.Quality)
        {
        }

        internal MonQualityMonitorAddressPrototype(MonQualityMonitorAddress original,
            MonPrototypeSettings settings):
            base(original, settings)
        {
        }

        /// <summary>
        /// Option is absent from the serialized parameters, so deserialization always restores the
        /// Quality option.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        private MonQualityMonitorAddressPrototype(IMonObjectPrototype[] childPrototypes,
            MonPrototypeSettings settings, MonDataType dataType, MonMonitorASDUType asduType) :
            base(childPrototypes, settings, dataType, asduType, MonMonitorASDUOption.Quality)
        {
        }

        protected override void EqualsCore(IMonDataAddressPrototype prot, MonImmutableFalse trigger)
        {
            base.EqualsCore(prot, trigger);
            // Requiring this exact class keeps a quality prototype from matching a COT or
            // timestamp prototype.
            if(!(prot is MonQualityMonitorAddressPrototype))
                trigger.TurnOff();
        }

        protected override MonQualityMonitorAddress CreateObject(MonTag owner, MonSingleId newId, MonInstanceOptions options)
        {
            var obj = new MonQualityMonitorAddress(owner.Context, options);
            // The address takes the tag's context, and the tag receives it under this prototype's
            // data type.
            owner.SetDataAddressCore(obj, DataType);
            return obj;
        }
    }
}
