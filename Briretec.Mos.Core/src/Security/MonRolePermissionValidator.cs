/*
 * Restricts the super role's permission value, while roles other than the super role pass with any
 * value, and the attribute creates a validator carrying its field name.
 */
using System;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Core.Properties;

namespace Briretec.Mos.Core.Security
{
    public sealed class MonRolePermissionValidator : MonPropertyValidator<MonRole, long>
    { protected override void ValidateTypedValueCore(MonRole owner, long newValue)
        {
            IMonProvideObjectMetaInfo value = owner;
            if (MonRole.IsSuperRole(owner))
            {
                // Once the role's meta info is initialized, every change to the super role's
                // permissions is refused.
                if (value.MetaInfo.IsInitialized) { throw new InvalidOperationException(Resources.Error_MonRolePermissionValidator_ChangingSuperuserRolePermissionIsNotAllowed); }
                // Before that, only -1, a long with every bit set, is accepted.
                if (newValue != -1L) { throw new InvalidOperationException(Resources.Error_IllegalSuperuserRolePermissions); }
            }
        }
    }
    public sealed class MonRolePermissionsValidationAttribute : MonPropertyValidationAttribute
    { public MonRolePermissionsValidationAttribute() : base(typeof(MonRolePermissionValidator)) { }
        public override MonPropertyValidatorBase CreateValidatorInstance() { return new MonRolePermissionValidator() { FieldName = FieldName }; }
     }
}
