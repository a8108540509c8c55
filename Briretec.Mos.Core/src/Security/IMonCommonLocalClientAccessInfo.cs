/*
 * One client-access permission set, serialized by Newtonsoft.Json under the key perm.
 */
using Briretec.Mos.Core.Permissions;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.Security
{
    public interface IMonCommonLocalClientAccessInfo
    {
        [JsonProperty("perm")]
        MonClientAccessPermissions Permissions { get; set; }
    }
}
