using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.OpcUa.Runtime;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Runtime;

namespace Briretec.Mos.Core.Tags.Runtime
{
    /// <summary>
    /// Runtime side of the tag manager, the root of the runtime tag tree; clients see it as a
    /// folder.
    /// </summary>
    public sealed class MonRuntimeTagManager : MonRuntimeManager<MonTagManager, MonManagerPrototype<MonTagManager>, MonRuntimeInfo>,
        IMonRuntimeOpcUaOrganize
    {
        internal MonRuntimeTagManager(MonTagManager creator) : base(creator)
        {
        }

        public override MonClientAccessCategory Category => MonClientAccessCategory.Tags;

        public MonOpcUaOrganizeType OrganizeType => MonOpcUaOrganizeType.Folder;
    }
}
