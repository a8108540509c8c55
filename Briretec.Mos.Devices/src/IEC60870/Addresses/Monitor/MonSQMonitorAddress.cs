using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
using PostSharp.Extensibility;

namespace Briretec.Mos.Devices.IEC60870.Addresses.Monitor
{
    /// <summary>
    /// Describes an address for a sequence-form ASDU; Option always reports SQ.
    /// </summary>
    public sealed class MonSQMonitorAddress : MonMonitorDataAddress<MonSQMonitorAddressPrototype>
    {
        /// <summary>
        /// Creates the address with its data type and ASDU type by default; the prototype then sets
        /// the values it carries.
        /// </summary>
        internal MonSQMonitorAddress(IMonContext context, MonInstanceOptions options)
            : base(context, MonDataType.Int, MonMonitorASDUType.M_IT, options)
        {
        }

        internal MonSQMonitorAddress(MonObjectStamp stamp, MonDataType dataType) : base(stamp, dataType)
        {
        }
        /// <summary>
        /// Returns the matching concrete prototype type, so callers need no cast.
        /// </summary>
        public override MonSQMonitorAddressPrototype GetKnownPrototype(MonPrototypeSettings settings)
        {
            return new MonSQMonitorAddressPrototype(this, settings);
        }
        public override MonMonitorASDUOption Option => MonMonitorASDUOption.SQ;
    }
}
