/*
 * Represents a tag group at runtime, listed under the Tags client access category and shown to OPC
 * UA clients as a folder.
 */
using Briretec.Mos.Core.OpcUa.Runtime;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Runtime;

#nullable disable

namespace Briretec.Mos.Core.Tags.Runtime
{
    public sealed class MonRuntimeTagGroup : MonRuntimeObject<MonTagGroup, MonTagGroupPrototype, MonRuntimeInfo>, IMonRuntimeOpcUaOrganize
    {
        internal MonRuntimeTagGroup([NotNull] MonTagGroup creator) : base(creator)
        {
        }

        /// <summary>
        /// Starting and stopping run no group-specific work, so both hooks are empty.
        /// </summary>
        protected override void RunCore(bool isStarting)
        {
        }

        protected override void DeadCore(bool isStopping)
        {
        }

        public override MonClientAccessCategory Category => MonClientAccessCategory.Tags;

        public MonOpcUaOrganizeType OrganizeType => MonOpcUaOrganizeType.Folder;
    }
}
