/*
 * A runtime hierarchy object that decides whether a runtime user has the given client access
 * permissions: accept, deny or no decision.
 */
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Runtime;

namespace Briretec.Mos.Core.Security.Runtime
{
    public interface IMonRuntimeLocalClientAccessObject :
        IMonRuntimeObject, IMonRuntimeHierarchy
    {
        MonLocalClientAccessResult HasClientAccess(MonRuntimeUser user, MonClientAccessPermissions permissions);
    }
}
