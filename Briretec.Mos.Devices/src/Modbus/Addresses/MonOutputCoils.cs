using Briretec.Mos.Core;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Devices.Modbus.Addresses
{
    public sealed class MonOutputCoils : MonBooleanRegister
    {
        /// <summary>
        /// Indicates that this register is read-only.  For this type, will always return <see langword="false"/>.
        /// </summary>
        public override bool IsReadOnly => false;

        /// <summary>
        /// Gets the prototype for this instance.
        /// </summary>
        /// <param name="settings">The preferred prototype settings.</param>
        /// <returns>The prototype for this instance.</returns>
        public override MonModbusDataAddressPrototype GetKnownPrototype(MonPrototypeSettings settings)
        {
            // Each call builds a new prototype tied to this instance and the given settings.
            return new MonOutputCoilsPrototype(this, settings);
        }


        #region Constructors

        /// <summary>
        /// Only the start address is set here, to zero; NumberOfElements keeps whatever value the
        /// base constructor leaves.
        /// </summary>
        public MonOutputCoils(IMonContext context, MonInstanceOptions options) : base(context, options) { StartAddress = 0;  }
        
        public MonOutputCoils(IMonContext context, uint startAddress, uint numberOfElements, MonInstanceOptions options) : base(context, options)
        {
            StartAddress = startAddress;
            NumberOfElements = numberOfElements;
        }

        /// <summary>
        /// Neither StartAddress nor NumberOfElements is assigned here, so both come from the base
        /// constructor.
        /// </summary>
        protected MonOutputCoils(MonObjectStamp stamp, MonDataType dataType) : base(stamp, dataType) {}
        #endregion
    }
}
