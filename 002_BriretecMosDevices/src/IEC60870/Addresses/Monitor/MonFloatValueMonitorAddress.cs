using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
using PostSharp.Extensibility;

namespace Briretec.Mos.Devices.IEC60870.Addresses.Monitor
{
    public sealed class MonFloatValueMonitorAddress : MonValueMonitorAddress<MonFloatValueMonitorAddressPrototype>
    {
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
