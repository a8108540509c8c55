/*
 * Tag settings whose update rate, access rights and change trigger serialize to JSON under short
 * names.
 */
using Newtonsoft.Json;

namespace Briretec.Mos.Core.Tags
{
    public interface IMonCommonTag
    {
        [JsonProperty("UR")]
        uint UpdateRate { get; set; }

        [JsonProperty("AR")]
        MonTagAccessRights AccessRights { get; set; }

        string Comment { get; set; }

        [JsonProperty("chtr")]
        MonChangeTrigger ChangeTrigger { get; set; }
    }
}
