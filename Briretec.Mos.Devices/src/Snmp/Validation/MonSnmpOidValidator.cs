/*
 * Validates OID arrays for SNMP addresses. The value must pass the not-null check, contain at
 * least one element, and have a first sub-identifier of at most 2. The attribute form creates a
 * validator that carries the attribute's FieldName.
 */
using Briretec.Common.Utils;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Devices.Snmp.Addresses;
using System;
using System.Collections.Generic;
using System.Linq;
using Briretec.Common;

namespace Briretec.Mos.Devices.Snmp.Validation
{
    public class MonSnmpOidValidator : MonPropertyValidator<IMonCommonSnmpDataAddress, uint[]>
    {
        /// <summary>
        /// This list is static, so its validator instances are shared by every MonSnmpOidValidator,
        /// and their FieldName is overwritten on each validation call.
        /// </summary>
        internal static readonly List<MonPropertyValidatorBase> _validators = new List<MonPropertyValidatorBase>
                                                                              {
                                                                                  new MonNotNullValidator()
                                                                              };

        protected override void ValidateTypedValueCore(IMonCommonSnmpDataAddress owner, uint[] newValue)
        {
            foreach (var validator in _validators)
            {
                validator.FieldName = FieldName;
                validator.ValidateValue(owner, newValue);
            }

            // An empty array such as {} is rejected.
            if (!newValue.Any())
                throw new ArgumentException(Properties.Resources.MonSnmpOidCantBeEmpty);

            // The first sub-identifier must be 0, 1 or 2, so {2,5} passes and {3,1} throws.
            if (newValue[0] > 2)
                throw new ArgumentException(Properties.Resources.TheFirstSubIndentifierMustBeLessOrEual2);
        }
    }

    public class MonSnmpOidValidationAttribute : MonPropertyValidationAttribute
    {
        public MonSnmpOidValidationAttribute() : base(typeof(MonSnmpOidValidator))
        {
        }

        public override MonPropertyValidatorBase CreateValidatorInstance()
        {
            return new MonSnmpOidValidator()
            {
                FieldName = FieldName
            };
        }
    }
}
