/*
 * Defines the prototype for monitor addresses that read the cause of transmission. New prototypes
 * are typed Word and fixed to the COT option. Every constructor passes its values to the shared
 * monitor base, which holds the ASDU type, the option and the read mode. Equality also demands
 * this exact class. CreateObject turns the prototype into a live address attached to a tag.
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
    public sealed class MonCOTMonitorAddressPrototype : MonMonitorDataAddressPrototype<MonCOTMonitorAddress>
    {
        /// <summary>
        /// Without an explicit ASDU type, M_SP is used. The data type is Word and the option is
        /// COT.
        /// </summary>
        public MonCOTMonitorAddressPrototype(MonPrototypeSettings settings):
            base(System.Array.Empty<IMonObjectPrototype>(), settings, MonDataType.Word, MonMonitorASDUType.M_SP, MonMonitorASDUOption.COT)
        {
        }

        public MonCOTMonitorAddressPrototype(MonPrototypeSettings settings, MonMonitorASDUType asduType) :
            base(System.Array.Empty<IMonObjectPrototype>(), settings, MonDataType.Word, asduType, MonMonitorASDUOption.COT)
        {
        }

        internal MonCOTMonitorAddressPrototype(MonCOTMonitorAddress original, MonPrototypeSettings settings):
            base(original, settings)
        {
        }

        /// <summary>
        /// The deserializer has no option parameter, so a stored prototype always comes back with
        /// the COT option.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        private MonCOTMonitorAddressPrototype(IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings, MonDataType dataType, MonMonitorASDUType asduType) :
            base(childPrototypes, settings, dataType, asduType, MonMonitorASDUOption.COT)
        {
        }

        protected override void EqualsCore(IMonDataAddressPrototype prot, MonImmutableFalse trigger)
        {
            base.EqualsCore(prot, trigger);
            // A Quality or Timestamp prototype with identical shared fields still compares unequal
            // here.
            if(!(prot is MonCOTMonitorAddressPrototype))
                trigger.TurnOff();
        }

        protected override MonCOTMonitorAddress CreateObject(MonTag owner, MonSingleId newId, MonInstanceOptions options)
        {
            var obj = new MonCOTMonitorAddress(owner.Context, options);
            // The new address is registered on the owning tag under this prototype's data type
            // before it is returned.
            owner.SetDataAddressCore(obj, DataType);
            return obj;
        }
    }
}
