using Briretec.Mos.Core.Security;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.Infrastructure;

namespace Briretec.Mos.Core.GroupActions
{
    /// <summary>
    /// A settings for the "Client Permissions" modification group action
    /// </summary>
    public interface IMonClientPermissionGroupActionSettings
    {
        /// <summary>
        /// A flag showing whether permissions will be modified
        /// </summary>
        bool ModifyPermissions { get; set; }

        /// <summary>
        /// A flag showing whether existing permissions will be reset
        /// </summary>
        bool ResetPermissions { get; set; }

        /// <summary>
        /// Client permissions which will be added to existing permissions
        /// </summary>
        MonLocalClientAccessInfoPrototype[] ClientPermissions { get; set; }
    }
}
