/*
 * Adds per-object client access checks to typed value runtime objects.
 * MonRuntimeLocalClientAccessInfo children supply role and permission pairs. Attaching or
 * detaching such a child, or a change in its snapshot, marks the permission map stale, and
 * FinalActionCore rebuilds LocalPermissions from the children present at that time.
 * HasClientAccess answers Undefined while no map exists; otherwise it checks the user's roles
 * against the map.
 */
using System.Collections.Generic;
using System.Linq;
using MoreLinq;
using Briretec.Mos.Core.Common;
using Briretec.Mos.Core.Common.Runtime;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.Security.Runtime
{
    public abstract class MonRuntimeLocalClientAccessObject<TDesignObject, TPrototype, TRTInfo>
        : MonRuntimeTypedValueObject<TDesignObject, TPrototype, TRTInfo>, IMonRuntimeLocalClientAccessObject
        where TDesignObject : IMonTrackingHelper, IMonLocalClientAccessObject, IMonTypedValueObject
        where TPrototype : IMonTypedValueObjectPrototype
        where TRTInfo : MonRuntimeInfo
    {
        #region Ctor

        protected MonRuntimeLocalClientAccessObject([NotNull] TDesignObject creator)
            : base(creator)
        {
        }

        #endregion

        #region Events

        /// <summary>
        /// volatile makes the stale mark set by a child's event visible to the thread that runs the
        /// final action.
        /// </summary>
        private volatile bool _checkLocalClientAccess;

        protected override void OnChildAttached(IMonRuntimeObject child)
        {
            base.OnChildAttached(child);
            if (child is MonRuntimeLocalClientAccessInfo cai)
            {
                _checkLocalClientAccess = true;
                // Subscribes to SnapshotChanged, so the map is marked stale only after the child's
                // new snapshot exists.
                cai.SnapshotChanged += LocalClientAccessChanged;
            }
        }

        protected override void OnChildDetached(IMonRuntimeObject child)
        {
            base.OnChildDetached(child);
            if (child is MonRuntimeLocalClientAccessInfo cai)
            {
                _checkLocalClientAccess = true;
                cai.SnapshotChanged -= LocalClientAccessChanged;
            }
        }

        protected override void FinalActionCore()
        {
            base.FinalActionCore();
            if (_checkLocalClientAccess)
            {
                // The flag is cleared before the map is rebuilt, so a change raised meanwhile marks
                // it stale again.
                _checkLocalClientAccess = false;
                var ret = new Dictionary<MonRuntimeRole, MonClientAccessPermissions>();
                // TryAdd keeps the first entry for a role; later children with the same role are
                // ignored.
                foreach (var ca in this.ChildNodes<MonRuntimeLocalClientAccessInfo>()) ret.TryAdd(ca.Role, ca.Permissions);

                // An empty map is stored as null, so an object with no access children yields
                // Undefined rather than Denied.
                LocalPermissions = ret.Count > 0 ? ret : null;
            }
        }

        private void LocalClientAccessChanged(object sender, MonRuntimeObjectSnapshotChangedEventArgs e)
        {
            _checkLocalClientAccess = true;
        }

        #endregion

        #region Members

        public MonLocalClientAccessResult HasClientAccess(MonRuntimeUser user, MonClientAccessPermissions permissions)
        {
            // Undefined takes precedence over every user check, including a null user.
            if (LocalPermissions == null) return MonLocalClientAccessResult.Undefined;
            // A null or disabled user, or a request with no permission bits, is denied; admins are
            // accepted below only for non-empty requests.
            if (user == null || !user.IsEnabled || (long) permissions == 0) return MonLocalClientAccessResult.Denied;
            if (user.HasAdminRole) return MonLocalClientAccessResult.Accept;

            foreach (var item in LocalPermissions)
            {
                // A map entry applies only when one of the user's roles equals its key.
                var role = user.Roles.FirstOrDefault(x => item.Key == x.Role);
                // HasFlag requires every requested bit in one entry, and roles are not combined;
                // for example, an entry with ReadValue alone does not accept a
                // ReadValue|WriteValue request.
                if (role != null && item.Value.HasFlag(permissions))
                    return MonLocalClientAccessResult.Accept;
            }

            return MonLocalClientAccessResult.Denied;
        }

        public MonLocalClientAccessResult HasReadValueAccess(MonRuntimeUser user)
        {
            return HasClientAccess(user, MonClientAccessPermissions.ReadValue);
        }

        public MonLocalClientAccessResult HasWriteValueAccess(MonRuntimeUser user)
        {
            return HasClientAccess(user, MonClientAccessPermissions.WriteValue);
        }

        #endregion

        #region Non-Public Properties

        public Dictionary<MonRuntimeRole, MonClientAccessPermissions> LocalPermissions { get; private set; }

        #endregion
    }
}
