using Briretec.Mos.Core;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Devices.IEC60870.Addresses.Monitor
{
    public sealed class MonShortValueMonitorAddress
        : MonValueMonitorAddress<MonShortValueMonitorAddressPrototype>
    {
        /// <summary>
        /// Returns a fresh prototype built from this address and the given settings on every call.
        /// </summary>
        public override MonShortValueMonitorAddressPrototype GetKnownPrototype(MonPrototypeSettings settings)
        {
            return new MonShortValueMonitorAddressPrototype(this, settings);
        }

        /// <summary>
        /// Creates the address with its data type and ASDU type by default; the prototype then sets
        /// the values it carries.
        /// </summary>
        internal MonShortValueMonitorAddress(IMonContext context, MonInstanceOptions options)
            : base(context, MonDataType.Int, MonMonitorASDUType.M_ME_SV, options)
        {
        }

        /// <summary>
        /// With the class sealed, only its own code can create instances.
        /// </summary>
        protected MonShortValueMonitorAddress(
            MonObjectStamp stamp,
            MonDataType dataType,
            MonMonitorASDUType typeId
        ) : base(stamp, dataType, typeId)
        {
        }
    }
}
