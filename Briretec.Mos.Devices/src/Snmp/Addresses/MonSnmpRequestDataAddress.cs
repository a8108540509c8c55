using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core;
using Newtonsoft.Json;


namespace Briretec.Mos.Devices.Snmp.Addresses
{
    /// <summary>
    /// Data address for SNMP request devices; it is writable and builds its own template type.
    /// </summary>
    public class MonSnmpRequestDataAddress : MonSnmpDataAddress<MonSnmpRequestDataAddressPrototype>, IMonCommonSnmpRequestDataAddress, IMonCommonSnmpDataAddress, IMonCommonDataAddress
    {
        public override  MonSnmpRequestDataAddressPrototype  GetKnownPrototype(MonPrototypeSettings settings)
        {
            // Every call returns a new template built from this address's current state.
            return new MonSnmpRequestDataAddressPrototype (this, settings);
        }

        public  override  bool  IsReadOnly
        {
            get
            {
                // Always false, so values can be written through this address.
                return false;
            }
        }

        /// <summary>
        /// Creates the address with the String type that a request address takes by default; the
        /// prototype then sets the type and the values it carries.
        /// </summary>
        internal MonSnmpRequestDataAddress(IMonContext context, MonInstanceOptions options) : this(context, MonDataType.String, options)
        {
        }

        protected MonSnmpRequestDataAddress(IMonContext context, MonDataType dataType, MonInstanceOptions options) : base(context, dataType, options)
        {
        }

        protected MonSnmpRequestDataAddress(MonObjectStamp stamp, MonDataType dataType) : base(stamp, dataType)
        {
        }
    }
}
