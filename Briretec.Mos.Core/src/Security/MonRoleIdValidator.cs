/*
 * Validates role id changes so that the super role keeps the super user id, while the attribute
 * builds this validator and copies its field name onto it.
 */
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Validation;
using System;
using Briretec.Mos.Core.Properties;

namespace Briretec.Mos.Core.Security
{
    public class MonRoleIdValidator : MonPropertyValidator<MonRole, MonTextId>
    { protected override void ValidateTypedValueCore(MonRole owner, MonTextId newValue)
        { if (MonRole.IsSuperRole(owner) && (MonIdBase)newValue != MonRole.SuperUserRoleId) { throw new InvalidOperationException(Resources.Error_MonRoleIdValidator_ChangingSuperuserRoleIdIsNotAllowed); } }
    }
    public sealed class MonRoleIdValidationAttribute : MonPropertyValidationAttribute
    { public MonRoleIdValidationAttribute() : base(typeof(MonRoleIdValidator)) { }
        /// <summary>
        /// Each call makes a new validator that carries this attribute's FieldName.
        /// </summary>
        public override MonPropertyValidatorBase CreateValidatorInstance() { return new MonRoleIdValidator() { FieldName = FieldName }; }
     }
}
