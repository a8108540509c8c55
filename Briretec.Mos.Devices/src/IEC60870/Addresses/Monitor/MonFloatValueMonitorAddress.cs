using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
using PostSharp.Extensibility;

namespace Briretec.Mos.Devices.IEC60870.Addresses.Monitor
{
    public sealed class MonFloatValueMonitorAddress : MonValueMonitorAddress<MonFloatValueMonitorAddressPrototype>
    {
        /// <summary>
        /// Creates the address with its data type and ASDU type by default; the prototype then sets
        /// the values it carries.
        /// </summary>
        internal MonFloatValueMonitorAddress(IMonContext context, MonInstanceOptions options)
            : base(context, MonDataType.Float, MonMonitorASDUType.M_ME_FV, options)
        {
        }

        /// <summary>
        /// Only this assembly creates it; the ASDU type id goes to the base with stamp and data
        /// type.
        /// </summary>
        internal MonFloatValueMonitorAddress(MonObjectStamp stamp, MonDataType dataType, MonMonitorASDUType typeId) : base(stamp, dataType, typeId)
        {
        }
        /// <summary>
        /// Builds a float prototype from this address and the given settings.
        /// </summary>
        public override MonFloatValueMonitorAddressPrototype GetKnownPrototype(MonPrototypeSettings settings)
        {
            return new MonFloatValueMonitorAddressPrototype(this, settings);
        }

    }
}
