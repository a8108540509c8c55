using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core;


namespace Briretec.Mos.Devices.Modbus.Addresses
{
  /// <summary>
  /// Modbus holding register.
  /// </summary>
  /// <seealso cref="Briretec.Mos.Devices.Modbus.Addresses.MonModbusNumericRegister" />
  public sealed class MonHoldingRegister : MonModbusNumericRegister
  {
    /// <summary>
    /// Builds a holding register and sets the address fields from the arguments after the base
    /// constructor has run.
    /// </summary>
    public MonHoldingRegister(IMonContext context, uint startAddress, MonDataType dataType, uint numberOfElements, bool isMsb, uint bitIndex, MonInstanceOptions options)
      : base(context, dataType, options) {
      // The values are set in this order: start address, element count, byte order, bit index.
      StartAddress = startAddress;
      NumberOfElements = numberOfElements;
      IsMsb = isMsb;
      BitIndex = bitIndex;
    }//----------------------------------------------------------------------------------------------- Constructor


    /// <summary>
    /// A whole Word register at address zero, as a new prototype has it; SetDataAddress&lt;T&gt;()
    /// creates the register this way.
    /// </summary>
    internal MonHoldingRegister(IMonContext context, MonInstanceOptions options)
      : base(context, MonDataType.Word, options) {
    }//----------------------------------------------------------------------------------------------- Constructor


    /// <summary>
    /// Builds the register from a stamp, leaving the address fields as the base constructor sets
    /// them.
    /// </summary>
    public MonHoldingRegister(MonObjectStamp stamp, MonDataType dataType)
      : base(stamp, dataType) {
    }//----------------------------------------------------------------------------------------------- Constructor


    /// <summary>
    /// Holding registers can be written, unlike read-only register kinds.
    /// </summary>
    public override bool IsReadOnly => false;

    /// <summary>
    /// Each call returns a new prototype copied from this register with the given settings.
    /// </summary>
    public override MonModbusDataAddressPrototype GetKnownPrototype(MonPrototypeSettings settings) => new MonHoldingRegisterPrototype(this, settings);
  }
}
