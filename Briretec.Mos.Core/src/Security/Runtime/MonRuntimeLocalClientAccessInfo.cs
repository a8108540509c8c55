/*
 * Runtime side of one access entry. Each snapshot update looks up the runtime role by the
 * configured role's stamp and keeps it in Role. Permissions is read from the current known
 * prototype at each access. Starting and stopping need no work here.
 */
using Briretec.Common.Infrastructure.Errors;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Runtime;

namespace Briretec.Mos.Core.Security.Runtime
{
    /// <summary>
    /// Do not inherit from this type. Please use MonRuntimeObject instead.
    /// </summary>
    public sealed class MonRuntimeLocalClientAccessInfo : MonRuntimeObject< MonLocalClientAccessInfo, MonLocalClientAccessInfoPrototype, MonRuntimeInfo >
    {
        public MonRuntimeLocalClientAccessInfo(MonLocalClientAccessInfo creator) : base(creator)
        {
        }

        protected override void UpdateSnapshotCore(MonLocalClientAccessInfo creator,
            MonLocalClientAccessInfoPrototype prevPrototype, MonLocalClientAccessInfoPrototype curPrototype)
        {
            base.UpdateSnapshotCore(creator, prevPrototype, curPrototype);
            // The runtime role must already be in the runtime context; otherwise the update fails
            // with SomethingWentWrongException naming MonRuntimeRole.
            if (!RuntimeContext.TryGetObject(creator.Role.Stamp, out MonRuntimeRole role))
                throw new SomethingWentWrongException(string.Format(Resources.Error_Common_ItemNotFound, nameof(MonRuntimeRole)));
            Role = role;
        }

        protected override void RunCore(bool isStarting)
        {
        }

        protected override void DeadCore(bool isStopping)
        {
        }

        public MonRuntimeRole Role { get; private set; }

        /// <summary>
        /// <see cref="IMonCommonLocalClientAccessInfo.Permissions"/>
        /// </summary>
        public MonClientAccessPermissions Permissions
        {
            get
            {
                // Permissions are not cached, so each read reflects the latest current-state
                // prototype.
                GetKnownState(MonRuntimeStateType.Current, out MonLocalClientAccessInfoPrototype prototype);
                return prototype.Permissions;
            }
        }
    }
}
