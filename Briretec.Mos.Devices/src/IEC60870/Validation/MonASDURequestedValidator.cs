/*
 * Forbids on-request reading for M_IT monitor addresses. The attribute supplies a validator that
 * carries its FieldName.
 */
using System;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Devices.IEC60870.Addresses.Monitor;
using Briretec.Mos.Devices.IEC60870.Validation.Attributes;
using Briretec.Mos.Devices.Properties;

namespace Briretec.Mos.Devices.IEC60870.Validation
{
    /// <summary>
    /// Запрещает режим чтения по запросу для адресов типа <see cref="MonMonitorASDUType.M_IT"/>.
    /// </summary>
    public sealed class MonASDURequestedValidator : MonPropertyValidator<IMonCommonMonitorDataAddress, MonIEC60870ReadMode>
    {
        protected override void ValidateTypedValueCore(IMonCommonMonitorDataAddress owner, MonIEC60870ReadMode newValue)
        {
            // The check uses the owner's ASDU type as it stands when the read mode changes, and
            // has no initialization condition. An M_IT address set to Request throws
            // NotSupportedException. M_IT with any other read mode passes, and so does Request on
            // any other ASDU type.
            if (owner.ASDUType == MonMonitorASDUType.M_IT)
                if (newValue == MonIEC60870ReadMode.Request)
                    throw new NotSupportedException(Resources.MonASDURequestedValidator_SQDataAddressDoesNotSupportRequested);
        }
    }

    /// <summary>
    /// Атрибут для проверки допустимости выбранного режима чтения адреса в виде <see cref="MonIEC60870ReadMode"/>.
    /// </summary>
    public sealed class MonASDUReadModeValidationAttribute : MonPropertyValidationAttribute
    {
        public MonASDUReadModeValidationAttribute()
            : base(typeof(MonASDURequestedValidator))
        {
        }

        /// <summary>
        /// Each call returns a new validator that copies this attribute's FieldName.
        /// </summary>
        public override MonPropertyValidatorBase CreateValidatorInstance()
        {
            return new MonASDURequestedValidator { FieldName = FieldName };
        }
    }
}
