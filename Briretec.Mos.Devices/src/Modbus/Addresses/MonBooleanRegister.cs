using System;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Devices.Common;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Devices.Modbus.Validation;
using Briretec.Mos.Core;


namespace Briretec.Mos.Devices.Modbus.Addresses
{
  /// <summary>
  /// MonBooleanRegister represents Modbus discrete input, coil or holding boolean parameter.
  /// </summary>
  /// <seealso cref="Briretec.Mos.Devices.Modbus.MonModbusDataAddress" />
  /// <seealso cref="Briretec.Mos.Devices.Modbus.Addresses.IMonBooleanRegister" />
  public abstract class MonBooleanRegister : MonModbusDataAddress, IMonBooleanRegister
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="MonBooleanRegister" /> class.
    /// </summary>
    /// <param name="context">The context to be used to create the object.</param>
    /// <param name="options">The options.</param>
    /// <exception cref="ArgumentNullException"><paramref name="context">context</paramref></exception>
    protected MonBooleanRegister([NotNull]IMonContext context, MonInstanceOptions options)
      : base(context, MonDataType.Boolean, options) {
    }//----------------------------------------------------------------------------------------------- Constructor


    /// <summary>
    /// Builds the register from a stamp with the given data type, which may differ from the Boolean
    /// type the context constructor always uses.
    /// </summary>
    protected MonBooleanRegister(MonObjectStamp stamp, MonDataType dataType)
      :base (stamp, dataType) {
    }//----------------------------------------------------------------------------------------------- Constructor


    /// <summary>
    /// Gets a string that represents the current <see cref="T:System.Object" />.
    /// </summary>
    /// <returns>
    /// A string that represents the current <see cref="T:System.Object" />.
    /// </returns>
    public override string DisplayText {
      // Display text is built by a shared helper, so the register and its prototype show the same
      // text.
      get { return MonModbusUtils.GetModbusBooleanRegitsterDisplayText( this); }
    }//------------------------------------------------------------------------------------------- DisplayText

  }
}
