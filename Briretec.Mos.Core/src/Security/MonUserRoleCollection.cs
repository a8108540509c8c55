/*
 * Holds a user's role entries in order and guards the super user's roles: explicitly adding any
 * role to the super user is refused, and so is explicitly removing its super role.
 */
using System;
using System.Collections.Generic;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Properties;

namespace Briretec.Mos.Core.Security
{
    public sealed class MonUserRoleCollection : MonOrderedObjectContainer<MonStampId, MonUserRole, MonUser>
    {
        internal MonUserRoleCollection(MonUser owner, IEnumerable<MonUserRole> items) :
            base(owner, items, MonInternalCollectionKind.SimpleCollection)
        {
        }

        /// <summary>
        /// Only explicit adds are checked, so non-explicit adds for the super user pass.
        /// </summary>
        protected override void BeforeAddInterceptor(MonUserRole item, bool @explicit)
        {
            if (@explicit && MonUser.IsSuperUser(Owner))
            {
                throw new InvalidOperationException(Resources.Error_AdminMustHaveAdministratorRoleOnly);
            }
        }

        /// <summary>
        /// Both conditions must hold: other roles of the super user may still be removed
        /// explicitly.
        /// </summary>
        protected override void BeforeRemoveInterceptor(MonUserRole item, bool @explicit)
        {
            if (@explicit && MonUser.IsSuperUser(Owner) && MonRole.IsSuperRole(item.Role))
            {
                throw new InvalidOperationException(Resources.Error_MonUser_CantRevokeSuperuserRole);
            }
        }
    }
}
