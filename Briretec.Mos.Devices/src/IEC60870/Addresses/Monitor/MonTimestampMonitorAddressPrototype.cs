/*
 * Defines the prototype for monitor addresses that read the timestamp of an information object.
 * New prototypes have the DateTime data type and the Timestamp option. All four constructors pass
 * through to the monitor base, which owns the ASDU type, option and read mode and uses them for
 * equality and hashing. On top of that, this class requires the exact same class for equality.
 * CreateObject produces a timestamp address registered on its tag.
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
    public sealed class MonTimestampMonitorAddressPrototype: MonMonitorDataAddressPrototype<MonTimestampMonitorAddress>
    {
        /// <summary>
        /// Defaults to ASDU type M_SP with data type DateTime.
        /// </summary>
        public MonTimestampMonitorAddressPrototype(MonPrototypeSettings settings):
            base(System.Array.Empty<IMonObjectPrototype>(), settings, MonDataType.DateTime, MonMonitorASDUType.M_SP, MonMonitorASDUOption.Timestamp)
        {
        }

        public MonTimestampMonitorAddressPrototype(MonPrototypeSettings settings, MonMonitorASDUType asduType) :
            base(System.Array.Empty<IMonObjectPrototype>(), settings, MonDataType.DateTime, asduType, MonMonitorASDUOption.Timestamp)
        {
        }

        internal MonTimestampMonitorAddressPrototype(MonTimestampMonitorAddress original, MonPrototypeSettings settings):
            base(original, settings)
        {
        }

        /// <summary>
        /// The option is supplied in code rather than from serialized data, so a restored prototype
        /// is always a Timestamp one.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        private MonTimestampMonitorAddressPrototype(IMonObjectPrototype[] childPrototypes,
            MonPrototypeSettings settings, MonDataType dataType, MonMonitorASDUType asduType) :
            base(childPrototypes, settings, dataType, asduType, MonMonitorASDUOption.Timestamp)
        {
        }

        protected override void EqualsCore(IMonDataAddressPrototype prot, MonImmutableFalse trigger)
        {
            base.EqualsCore(prot, trigger);
            // The shared fields can match across sibling classes, so this exact-type test stops
            // different sibling classes from comparing equal.
            if(!(prot is MonTimestampMonitorAddressPrototype))
                trigger.TurnOff();
        }

        protected override MonTimestampMonitorAddress CreateObject(MonTag owner, MonSingleId newId, MonInstanceOptions options)
        {
            var obj = new MonTimestampMonitorAddress(owner.Context, options);
            // The tag stores the new address with this prototype's DateTime data type before the
            // address is returned.
            owner.SetDataAddressCore(obj, DataType);
            return obj;
        }
    }
}
