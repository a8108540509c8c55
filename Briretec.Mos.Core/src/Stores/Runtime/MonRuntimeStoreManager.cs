/*
 * Runtime counterpart of a MonStoreManager that files itself under the Stores client-access
 * category and shows itself in OPC UA as a folder.
 */
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.OpcUa.Runtime;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Runtime;

namespace Briretec.Mos.Core.Stores.Runtime
{
    public class MonRuntimeStoreManager : MonRuntimeManager<MonStoreManager, MonManagerPrototype<MonStoreManager>, MonRuntimeInfo>, IMonRuntimeOpcUaOrganize, IMonRuntimeObject, IMonRuntimeHierarchy
    {
        /// <summary>
        /// Internal, so only code in this assembly can build one from its creating MonStoreManager.
        /// </summary>
        internal MonRuntimeStoreManager(MonStoreManager creator) : base(creator)
        {
        }

        public override MonClientAccessCategory Category => MonClientAccessCategory.Stores;

        public MonOpcUaOrganizeType OrganizeType => MonOpcUaOrganizeType.Folder;
    }
}
