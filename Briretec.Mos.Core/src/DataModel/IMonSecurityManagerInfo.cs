/*
 * Gives read-only access to the security manager's roles and users as two separate sequences.
 */
using System.Collections.Generic;
using Briretec.Mos.Core.DataModel.Buffer;
using Briretec.Mos.Core.Security;

namespace Briretec.Mos.Core.DataModel
{
    public interface IMonSecurityManagerInfo : IMonObjectTreeManagerInfo, IMonSlotIndexHolder
    {
        IEnumerable<MonRole> Roles { get; }

        IEnumerable<MonUser> Users { get; }
    }
}
