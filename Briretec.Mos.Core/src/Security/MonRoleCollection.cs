/*
 * Keeps a security manager's roles in an ordered container and refuses explicit removal of the
 * super role.
 */
using Briretec.Mos.Core.ObjectModel;
using System;
using System.Collections.Generic;
using Briretec.Mos.Core.Properties;

namespace Briretec.Mos.Core.Security
{
    public sealed class MonRoleCollection : MonOrderedObjectContainer<MonTextId, MonRole, MonSecurityManager>
    { internal MonRoleCollection(MonSecurityManager owner, IEnumerable<MonRole> items) : base(owner, items, MonInternalCollectionKind.SimpleCollection) {}
        /// <summary>
        /// Removals that are not explicit skip this check, so the super role can still leave the
        /// collection that way.
        /// </summary>
        protected override void BeforeRemoveInterceptor(MonRole item, bool @explicit)
        { if (@explicit && MonRole.IsSuperRole(item)) { throw new InvalidOperationException(string.Format(Resources.Error_SuperuserRoleCannotBeDeleted, MonRole.SuperUserRoleId)); } }
    }
}
