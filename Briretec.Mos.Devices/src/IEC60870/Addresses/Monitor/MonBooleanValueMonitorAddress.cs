using Briretec.Mos.Core;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Devices.IEC60870.Addresses.Monitor
{
    public sealed class MonBooleanValueMonitorAddress
        : MonValueMonitorAddress<MonBooleanValueMonitorAddressPrototype>
    {
        /// <summary>
        /// Each call returns a new prototype; nothing is cached between calls.
        /// </summary>
        public override MonBooleanValueMonitorAddressPrototype GetKnownPrototype(MonPrototypeSettings settings)
        {
            return new MonBooleanValueMonitorAddressPrototype(this, settings);
        }

        /// <summary>
        /// Creates the address with its data type and ASDU type by default; the prototype then sets
        /// the values it carries.
        /// </summary>
        internal MonBooleanValueMonitorAddress(IMonContext context, MonInstanceOptions options)
            : base(context, MonDataType.Boolean, MonMonitorASDUType.M_SP, options)
        {
        }

        /// <summary>
        /// The class is sealed, so only its own members can call this constructor.
        /// </summary>
        protected MonBooleanValueMonitorAddress(
            MonObjectStamp stamp,
            MonDataType dataType,
            MonMonitorASDUType typeId
        ) : base(stamp, dataType, typeId)
        {
        }
    }
}
