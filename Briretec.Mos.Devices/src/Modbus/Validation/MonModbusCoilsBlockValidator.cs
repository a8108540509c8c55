/*
 * Rejects a coil block size that is not a whole multiple of Multiplicity, throwing
 * ArgumentException with a formatted resource message.
 */
using System;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Devices.Modbus;
using Briretec.Mos.Devices.Properties;
#pragma warning disable 1591, 693 // Missing XML comment for publicly visible type or member; Type parameter has the same name as the type parameter from outer type

namespace Briretec.Mos.Devices.Modbus.Validation
{
    public class MonModbusCoilsBlockValidator : MonPropertyValidator<IMonModbusDevice, uint>
    {
        public uint Multiplicity { get; set; }
        protected override void ValidateTypedValueCore(IMonModbusDevice owner, uint newValue)
        {
            // Example with Multiplicity 8: 2000 passes and 2001 throws; a Multiplicity of 0 makes
            // the uint modulo throw DivideByZeroException.
            if (newValue % this.Multiplicity != 0)
            {
                throw new ArgumentException(string.Format(Resources.CoilsValidator_ValueMustBeMultiplesOf, this.Multiplicity));
            }
        }
    }
}
