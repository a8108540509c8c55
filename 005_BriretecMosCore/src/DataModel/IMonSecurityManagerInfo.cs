using System.Collections.Generic;
using Briretec.Mos.Core.DataModel.Buffer;
using Briretec.Mos.Core.Security;
using Briretec.Mos.Core.Security.Auth;

namespace Briretec.Mos.Core.DataModel
{
    public interface IMonSecurityManagerInfo : IMonObjectTreeManagerInfo, IMonSlotIndexHolder
    {
        IEnumerable<MonRole> Roles { get; }

        IEnumerable<MonUser> Users { get; }
    }
}
