/*
 * Keeps an optional collection of per-role access entries for an object and exposes it as the
 * "locperm" array for JSON. The collection is created when non-empty data is deserialized or when
 * the first permission is created. For change tracking, its entries are reported as child items,
 * and its change notifications are forwarded to the hierarchical-node ChildItemsChanged event. The
 * public delete and clear methods collect ids and stamps, or a concurrency check, before calling
 * the permission-attributed members that change the collection. The members that manage
 * permissions also pick up an extra update permission that depends on the concrete type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Briretec.Mos.Core.Common;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Utils;
using Newtonsoft.Json;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Aspects;

namespace Briretec.Mos.Core.Security
{
    [MonObjectMetadata(typeof(MonObjectMetadata), nameof(MonObjectMetadata.LocalClientAccessObjectGeneric3Properties))]
    public abstract partial class MonLocalClientAccessObject<TParent, TRTObject, TPrototype> :
        MonTypedValueObject<TParent, TRTObject, TPrototype>, IMonLocalClientAccessObject, IMonSpecialClientAccessObjectInternal
        where TParent : IMonContextDependent, IMonTrackingObject
        where TRTObject : IMonRuntimeObject
        where TPrototype : IMonLocalClientAccessObjectPrototype
    {
        /// <summary>
        /// This stays null until non-empty data arrives or a permission is created, so each member
        /// that uses it checks for null first.
        /// </summary>
        [CanBeNull] private MonLocalClientPermissionsCollection _localClientPermissions;

        protected MonLocalClientAccessObject(IMonContext context, MonTextId id,
                                             MonInstanceOptions options) :
            base(context, id, options)
        {
        }

        [JsonConstructor]
        protected MonLocalClientAccessObject(MonTextId id, MonLocalClientAccessInfo[] localPermissions,
                                             MonObjectStamp stamp) : base(id, stamp)
        {
            // A null or empty array leaves the field null.
            if (localPermissions != null && localPermissions.Length != 0)
            {
                _localClientPermissions = new MonLocalClientPermissionsCollection(this, localPermissions);
            }
        }

        [MonChildContainer]
        [JsonProperty("locperm")]
        [Category("Permissions")]
        public MonLocalClientAccessInfo[] LocalPermissions =>
            _localClientPermissions?.ToArray() ?? Array.Empty<MonLocalClientAccessInfo>();

        #region IMonTrackingObject

        protected override void FillChildItems(List<IMonTrackingObject> items)
        {
            base.FillChildItems(items);

            // Entries are added only when the collection exists.
            if (_localClientPermissions != null) items.AddRange(_localClientPermissions);
        }

        protected override void ChildItemsChangedCoreHandler(object sender, IMonCollectionChangedArgs<IMonTrackingObject> e)
        {
            // This compares references, so only changes from this object's own permissions
            // collection are accepted. Any other sender throws an ArgumentException whose message
            // is the text "sender".
            if (_localClientPermissions == sender)
            {
                RaiseClientRightsChanged((IMonCollectionChangedArgs<MonLocalClientAccessInfo>) e);
                return;
            }

            throw new ArgumentException(nameof(sender));
        }

        #endregion

        [MonCallerAccess]
        [MonPermission(IsDynamic = true)]
        [DisplayName("Create permission")]
        public MonLocalClientAccessInfo CreatePermission(MonRole role)
        {
            // Public callers always create entries with AsNew options. The explicit interface
            // method accepts other options.
            return ((IMonSpecialClientAccessObjectInternal) this).CreatePermissionInternal(role, MonInstanceOptions.AsNew());
        }

        MonLocalClientAccessInfo IMonSpecialClientAccessObjectInternal.CreatePermissionInternal(MonRole role, MonInstanceOptions options)
        {
            // The super-user role is rejected before any entry or collection is created.
            if (role.ID == MonRole.SuperUserRoleId)
                throw new ArgumentException(Resources.Error_MonSpecialClientAccessObject_You_cannot_specify_personal_access_rights_for_the_administrator_role);

            var info = new MonLocalClientAccessInfo(Context, role, options);
        
            if (_localClientPermissions == null)
                _localClientPermissions = new MonLocalClientPermissionsCollection(this, Array.Empty<MonLocalClientAccessInfo>());

            _localClientPermissions.AddItem(info);

            return info;
        }

        public void DeletePermission(MonLocalClientAccessInfo accessInfo)
        {
            if (accessInfo == null) throw new ArgumentNullException(nameof(accessInfo));

            // A single deletion is passed on as one-element id and stamp arrays.
            DeletePermissions(new[] { accessInfo.ID }, new[] { accessInfo.Stamp });
        }

        public void DeletePermissions(IList<MonLocalClientAccessInfo> permissions)
        {
            if (permissions == null) throw new ArgumentNullException(nameof(permissions));

            // Ids and stamps are projected in the same order, so position i in each list refers to
            // the same entry.
            var ids = permissions.Select(x => x.ID).ToArray();
            var stamps = permissions.Select(x => x.Stamp).ToArray();

            DeletePermissions(ids, stamps);
        }

        [MonCallerAccess]
        [MonPermission(IsDynamic = true)]
        [DisplayName("Delete permission(s)")]
        private void DeletePermissions(IList<MonStampId> ids, IList<MonObjectStamp> stamps)
        {
            // When no collection exists, this does nothing.
            _localClientPermissions?.RemoveItems(ids, stamps);
        }

        [MonCallerAccess]
        [MonPermission(IsDynamic = true)]
        [DisplayName("Delete permission(s)")]
        protected void DeletePermissions(int index, int count, MonObjectStamp uid)
        {
            _localClientPermissions?.RemoveSpan(index, count, uid);
        }
        public void DeletePermissions(int index, int count)
        {
            // A null collection makes the comparison false, so both a missing and an empty
            // collection skip the deletion.
            if (_localClientPermissions?.Count > 0)
            {
                // The stamp comes from GetItemByIndex with the same index and count and is passed
                // on to RemoveSpan.
                var stamp = _localClientPermissions.GetItemByIndex(index, count).Stamp;
                DeletePermissions(index, count, stamp);
            }
        }

        [MonCallerAccess]
        [MonPermission(IsDynamic = true)]
        [DisplayName("Clear permissions")]
        protected void ClearPermissionsPrivate(MonConcurrencyCheck check)
        {
            MonCollectionUtils.ClearUtils<MonStampId, MonLocalClientAccessInfo>(_localClientPermissions, check);
        }

        public void ClearPermissions()
        {
            if (_localClientPermissions?.Count > 0)
            {
                // The concurrency check is taken from the collection itself right before clearing.
                var lastConcurrencyCheck = _localClientPermissions.GetLastConcurrencyCheck();
                ClearPermissionsPrivate(lastConcurrencyCheck);
            }
        }

        #region IMonHierarchicalNode implementation

        private event EventHandler<IMonCollectionChangedArgs<MonLocalClientAccessInfo>> ClientRightsChanged;

        private void RaiseClientRightsChanged(IMonCollectionChangedArgs<MonLocalClientAccessInfo> e)
        {
            ClientRightsChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Subscribers through the interface attach to the private event, which is raised only for
        /// changes from the permissions collection.
        /// </summary>
        event EventHandler<IMonCollectionChangedArgs<MonLocalClientAccessInfo>> IMonHierarchicalNode<MonLocalClientAccessInfo>.ChildItemsChanged
        {
            add { ClientRightsChanged += value; }
            remove { ClientRightsChanged -= value; }
        }

        /// <summary>
        /// This is null until a permission is created or non-empty data is deserialized.
        /// </summary>
        IMonObjectCollection<MonStampId, MonLocalClientAccessInfo> IMonHierarchicalNodeInternal<MonStampId, MonLocalClientAccessInfo>.Collection =>
           _localClientPermissions;
        #endregion

        protected override void GetDynamicPermissionsCore(List<Enum> dynamicPermissions, System.Reflection.MemberInfo memberInfo)
        {
            base.GetDynamicPermissionsCore(dynamicPermissions, memberInfo);

            // Because nameof gives only the bare name, every DeletePermissions overload matches,
            // together with CreatePermission, DeletePermission and ClearPermissionsPrivate. Any
            // other member returns after receiving only the base permissions.
            if (memberInfo.Name != nameof(CreatePermission) && memberInfo.Name != nameof(DeletePermission) &&
                memberInfo.Name != nameof(DeletePermissions) && memberInfo.Name != nameof(ClearPermissionsPrivate)) return;

            // The extra permission depends on the concrete type of this object (the member is
            // found on the class that declares it); other types receive no addition.
            if (GetType() == typeof(Tags.MonTag))
                dynamicPermissions.Add(MonTagPermissions.UpdateTag);
            else if (GetType() == typeof(TimeSeries.MonTimeSeries))
                dynamicPermissions.Add(MonTimeSeriesPermissions.UpdateTimeSeries);
            else if (GetType() == typeof(Scripts.MonExpression))
                dynamicPermissions.Add(MonScriptPermissions.UpdateExpression);       
        }
    }
}
