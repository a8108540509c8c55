/*
 * Rejects a new access-rights value that includes the Write flag when the owning tag's data
 * address is read-only, and the attribute creates this validator for a property, passing along its
 * field name.
 */
using Briretec.Mos.Core.Common.History;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Validation;
using PostSharp.Patterns.Diagnostics;
using System;

namespace Briretec.Mos.Core.Tags
{
    public class MonTagAccessRightsValidator : MonPropertyValidator<MonTag, MonTagAccessRights>
    {
        protected override void ValidateTypedValueCore(MonTag owner, MonTagAccessRights newValue)
        {
            // A tag with no data address accepts any value, and a read-only address accepts any
            // value without the Write flag.
            if (owner.DataAddress != null && owner.DataAddress.IsReadOnly && newValue.HasFlag(MonTagAccessRights.Write))
            {
                throw new ArgumentException(Resources.Error_MonTagAccessRightsValidator_SpecifiedDataAddressIsReadonly);
            }
        }
    }
    public class MonTagAccessRightsValidationAttribute : MonPropertyValidationAttribute
    {
        public MonTagAccessRightsValidationAttribute() : base(typeof(MonTagAccessRightsValidator))
        {
        }

        public override MonPropertyValidatorBase CreateValidatorInstance()
        {
            return new MonTagAccessRightsValidator { FieldName = FieldName };
        }
    }
}
