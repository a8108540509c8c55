using System;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core;

namespace Briretec.Mos.Devices.Modbus.Addresses
{
  /// <summary>
  /// Represents base class for Modbus discrete input, coil or holding boolean parameter prototypes.
  /// </summary>
  public abstract class MonBooleanRegisterPrototype : MonModbusDataAddressPrototype, IMonBooleanRegister
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="MonBooleanRegisterPrototype" /> class
    /// copying state from the specified origin.
    /// </summary>
    /// <param name="original">The original instance to copy state from.</param>
    /// <param name="settings">The settings which configure how to clone the appropriate data address.</param>
    /// <exception cref="ArgumentNullException"><paramref name="original">original</paramref></exception>
    protected MonBooleanRegisterPrototype([NotNull]MonBooleanRegister original, MonPrototypeSettings settings)
      : base(original, settings) {
    }//----------------------------------------------------------------------------------------------- Constructor


    /// <summary>
    /// Initializes a new instance of the <see cref="MonBooleanRegisterPrototype"/> class.
    /// </summary>
    /// <param name="childPrototypes">The child prototypes.</param>
    /// <param name="settings">The settings which configure how to clone the appropriate data address.</param>
    /// <param name="dataType">The data type.</param>
    protected MonBooleanRegisterPrototype(IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings, MonDataType dataType)
      : base(childPrototypes, settings, dataType) {
    }//----------------------------------------------------------------------------------------------- Constructor


    /// <summary>
    /// One byte per unit matches the start address validator, which counts boolean registers as 1
    /// byte per address.
    /// </summary>
    protected override ushort BytesPerUnit => 1;



    /// <summary>
    /// Returns a string that represents this instance.
    /// </summary>
    /// <returns>A string that represents this instance.</returns>
    public override string ToString() {
      // Uses the same helper as MonBooleanRegister.DisplayText, so a prototype prints like the
      // register it was made from.
      return MonModbusUtils.GetModbusBooleanRegitsterDisplayText(this);
    }//------------------------------------------------------------------------------------------- ToString
  }
}
