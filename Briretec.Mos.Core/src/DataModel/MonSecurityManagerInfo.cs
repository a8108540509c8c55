/*
 * Exposes the security manager's roles and users for the object tree. Configure rejects a null
 * context and stores both sequences as the security manager returns them, with no copy made here.
 */
using System;
using System.Collections.Generic;

using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Security;

namespace Briretec.Mos.Core.DataModel
{
    public class MonSecurityManagerInfo : MonObjectTreeManagerInfo, IMonSecurityManagerInfo
    {
        public IEnumerable<MonRole> Roles { get; set; }
        public IEnumerable<MonUser> Users { get; set; }

        public override void Configure([NotNull] IMonContext context)
        {
            if (context == null) throw new ArgumentNullException(nameof(context));

            Roles = context.SecurityManager.Roles;
            Users = context.SecurityManager.Users;
        }
    }
}
