/*
 * Limits which control ASDU types each kind of initialized control address may take. The attribute
 * creates this validator with its FieldName. Addresses that are not yet initialized, or have no
 * meta info, accept any type.
 */
using System;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Devices.IEC60870.Validation.Attributes;
using Briretec.Mos.Devices.Properties;

namespace Briretec.Mos.Devices.IEC60870.Validation
{
    /// <summary>
    /// Проверяет, что тип ASDU допустим для вида инициализированного адреса управления.
    /// </summary>
    public sealed class MonControlASDUTypeIdValidator : MonPropertyValidator<Addresses.Control.IMonCommonControlDataAddress, Addresses.Control.MonControlASDUType>
    {
        protected override void ValidateTypedValueCore(Addresses.Control.IMonCommonControlDataAddress owner, Addresses.Control.MonControlASDUType newValue)
        {
            if (owner is IMonProvideObjectMetaInfo metaInfoOwner && metaInfoOwner.MetaInfo.IsInitialized)
            {
                // The checks are separate ifs rather than an else chain, so an owner that is
                // several of these types must pass every matching check. An owner that is none of
                // them accepts any value.
                if (owner is Addresses.Control.MonFloatControlAddress)
                {
                    if (newValue != Addresses.Control.MonControlASDUType.C_SE_NV && newValue != Addresses.Control.MonControlASDUType.C_SE_FV)
                        throw new NotSupportedException(string.Format(Resources.MonASDUTypeIdValidator_TypeNotSupportThisAsduType, owner.GetType().Name, newValue));
                }
                if (owner is Addresses.Control.MonBooleanControlAddress)
                {
                    // A MonBooleanControlAddress accepts only the enum's default, zero-valued
                    // member; any other value throws.
                    if (newValue != default(Addresses.Control.MonControlASDUType))
                        throw new NotSupportedException(string.Format(Resources.MonASDUTypeIdValidator_TypeNotSupportThisAsduType, owner.GetType().Name, newValue));
                }
                if (owner is Addresses.Control.MonShortControlAddress)
                {
                    // For example, a MonShortControlAddress set to C_DC, C_RC or C_SE_SV passes,
                    // while C_BO throws NotSupportedException naming the address class and the
                    // value.
                    if (newValue != Addresses.Control.MonControlASDUType.C_DC && newValue != Addresses.Control.MonControlASDUType.C_RC && newValue != Addresses.Control.MonControlASDUType.C_SE_SV)
                        throw new NotSupportedException(string.Format(Resources.MonASDUTypeIdValidator_TypeNotSupportThisAsduType, owner.GetType().Name, newValue));
                }
                if (owner is Addresses.Control.MonDWordControlAddress)
                {
                    // C_BO is the only type a MonDWordControlAddress accepts, and it is one the
                    // MonShortControlAddress check rejects.
                    if (newValue != Addresses.Control.MonControlASDUType.C_BO)
                        throw new NotSupportedException(string.Format(Resources.MonASDUTypeIdValidator_TypeNotSupportThisAsduType, owner.GetType().Name, newValue));
                }
            }
        }
    }

    /// <summary>
    /// Атрибут для проверки допустимости выбранного адреса устройства в виде <see cref="Addresses.Control.MonControlASDUType"/>.
    /// </summary>
    public sealed class MonControlASDUTypeIdValidationAttribute : MonPropertyValidationAttribute
    {
        public MonControlASDUTypeIdValidationAttribute()
            : base(typeof(MonControlASDUTypeIdValidator))
        {
        }

        /// <summary>
        /// Each call returns a new validator that copies this attribute's FieldName.
        /// </summary>
        public override MonPropertyValidatorBase CreateValidatorInstance()
        {
            return new MonControlASDUTypeIdValidator { FieldName = FieldName };
        }
    }
}
