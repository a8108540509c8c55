using Briretec.Mos.Core;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Devices.IEC60870.Addresses.Monitor
{
    public sealed class MonDWordValueMonitorAddress
        : MonValueMonitorAddress<MonDWordValueMonitorAddressPrototype>
    {
        /// <summary>
        /// No caching: every call builds a new prototype tied to this address.
        /// </summary>
        public override MonDWordValueMonitorAddressPrototype GetKnownPrototype(MonPrototypeSettings settings)
        {
            return new MonDWordValueMonitorAddressPrototype(this, settings);
        }

        /// <summary>
        /// Creates the address with its data type and ASDU type by default; the prototype then sets
        /// the values it carries.
        /// </summary>
        internal MonDWordValueMonitorAddress(IMonContext context, MonInstanceOptions options)
            : base(context, MonDataType.DWord, MonMonitorASDUType.M_BO, options)
        {
        }

        /// <summary>
        /// Only this class's own members can construct it, because the class is sealed.
        /// </summary>
        protected MonDWordValueMonitorAddress(
            MonObjectStamp stamp,
            MonDataType dataType,
            MonMonitorASDUType typeId
        ) : base(stamp, dataType, typeId)
        {
        }
    }
}
