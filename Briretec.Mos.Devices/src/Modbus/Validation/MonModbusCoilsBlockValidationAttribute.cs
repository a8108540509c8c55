/*
 * Attribute that attaches a MonModbusCoilsBlockValidator to a property; CreateValidatorInstance
 * passes the field name and the required Multiplicity to each new validator.
 */
using System;
using Briretec.Mos.Core.Validation;
#pragma warning disable 1591, 693 // Missing XML comment for publicly visible type or member; Type parameter has the same name as the type parameter from outer type

namespace Briretec.Mos.Devices.Modbus.Validation
{
    public class MonModbusCoilsBlockValidationAttribute: MonPropertyValidationAttribute
    {
        public MonModbusCoilsBlockValidationAttribute() : base(typeof(MonModbusCoilsBlockValidator))
        {
        }

        public override MonPropertyValidatorBase CreateValidatorInstance()
        {
            return new MonModbusCoilsBlockValidator()
            {
                FieldName = this.FieldName,
                Multiplicity = this.Multiplicity
            };
        }

        /// <summary>
        /// Copied into the validator as the divisor that each new value must divide evenly.
        /// </summary>
        public uint Multiplicity { get; set; }
    }
}
