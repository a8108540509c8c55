/*
 * Runtime counterpart of a user-role entry. Starting and stopping do no work; each snapshot update
 * looks up the runtime role with the same stamp as the granted role and keeps it for Role.
 */
using Briretec.Common.Infrastructure.Errors;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Runtime;

namespace Briretec.Mos.Core.Security.Runtime
{
    public sealed class MonRuntimeUserRole : MonRuntimeObject<MonUserRole, MonUserRolePrototype, MonRuntimeInfo>
    {
        private MonRuntimeRole _runtimeRole;

        public MonRuntimeUserRole([NotNull] MonUserRole creator) : base(creator)
        {
        }

        protected override void RunCore(bool isStarting)
        {
        }

        protected override void DeadCore(bool isStopping)
        {
        }

        protected override void UpdateSnapshotCore(MonUserRole creator, MonUserRolePrototype prevPrototype,
            MonUserRolePrototype curPrototype)
        {
            base.UpdateSnapshotCore(creator, prevPrototype, curPrototype);

            // The role's runtime object must already be in the runtime context, otherwise the
            // update fails with SomethingWentWrongException.
            if (!RuntimeContext.TryGetObject(creator.Role.Stamp, out _runtimeRole))
                throw new SomethingWentWrongException
                    (string.Format(Resources.Error_Common_ItemNotFound, nameof(MonRuntimeRole)));
        }

        public sealed override MonClientAccessCategory Category => MonClientAccessCategory.Security;

        public MonRuntimeRole Role => _runtimeRole;
    }
}
