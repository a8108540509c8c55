/*
 * Holds the access permissions that one role has on the parent access object. Its ID is taken from
 * the role's stamp, so stored data can rebuild the ID from the role alone. Resetting the Role
 * reference makes the parent delete this entry. The entry has a runtime counterpart that resolves
 * the role at run time. Permissions is a dynamic permission, and the parent's exact type decides
 * which extra update permission applies to it.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Collections.Generic;
using PostSharp.Aspects;
using PostSharp.Extensibility;
using PostSharp.Patterns.Contracts;
using PostSharp.Patterns.Model;
using Briretec.Common.Infrastructure.Errors;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.References;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Scripts;
using Briretec.Mos.Core.Security.Runtime;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.TimeSeries;
using Briretec.Mos.Core.Transactions;

namespace Briretec.Mos.Core.Security
{
    [MonObjectMetadata(
        typeof(MonObjectMetadata),
        "LocalClientAccessInfoProperties",
        "LocalClientAccessInfoPropertiesOrder")]
    public class MonLocalClientAccessInfo : MonStampIdObject
    <
        IMonLocalClientAccessObject,
        MonRuntimeLocalClientAccessInfo,
        MonLocalClientAccessInfoPrototype
    >, IMonLocalClientAccessInfo
    {
        /// <summary>
        /// Référence sur le rôle.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[] { nameof(Role) })]
        private MonRole _role;

        /// <summary>
        /// MonStampId.CreateFrom throws ArgumentNullException for a null role, and it does so
        /// before _role is assigned.
        /// </summary>
        internal MonLocalClientAccessInfo(IMonContext context, [NotNull] MonRole role, MonInstanceOptions options)
            : base(context, MonStampId.CreateFrom(role), options)
        {
            _role = role;
        }

        // The stored data leaves out the ID of a stamp-ID object: it is the stamp of the role.
        [Newtonsoft.Json.JsonConstructor]
        private MonLocalClientAccessInfo(MonStampId id, MonObjectStamp stamp, MonRole role)
            : base(id ?? MonStampId.CreateFrom(role), stamp)
        {
            // When the stored data has no ID, the base receives one rebuilt from the role's stamp,
            // which matches the ID a new instance would get.
            _role = role;
        }

        /// <summary>
        /// Entries have no child items, so any child change notification throws
        /// NotSupportedException.
        /// </summary>
        protected override void ChildItemsChangedCoreHandler(object sender, IMonCollectionChangedArgs<IMonTrackingObject> args) { throw new NotSupportedException(); }

        protected override void ResetReferenceHandler(PropertyInfo propertyInfo)
        {
            base.ResetReferenceHandler(propertyInfo);
            // Only the Role reference triggers removal from the parent; every other reference gets
            // just the base handling.
            if (propertyInfo.Name == nameof(Role))
                Parent.DeletePermission(this);
        }

        public override MonLocalClientAccessInfoPrototype GetKnownPrototype(MonPrototypeSettings settings)
            => new MonLocalClientAccessInfoPrototype(this, settings);

        protected override void GetDynamicPermissionsCore(List<Enum> dynamicPermissions, MemberInfo memberInfo)
        {
            base.GetDynamicPermissionsCore(dynamicPermissions, memberInfo);
            if (memberInfo.Name != nameof(Permissions))
                return;
            // The type must match exactly, so a subclass of MonTag adds nothing. With no parent,
            // nothing is added either. For example, a MonTimeSeries parent adds UpdateTimeSeries
            // to the list.
            var parentType = Parent?.GetType();
            if (parentType == typeof(MonTag))
                dynamicPermissions.Add(MonTagPermissions.UpdateTag);
            else if (parentType == typeof(MonTimeSeries))
                dynamicPermissions.Add(MonTimeSeriesPermissions.UpdateTimeSeries);
            else if (parentType == typeof(MonExpression))
                dynamicPermissions.Add(MonScriptPermissions.UpdateExpression);
        }

        public override bool HasRuntimeObject => true;

        /// <summary>
        /// Each call builds a new runtime wrapper around this entry.
        /// </summary>
        protected override MonRuntimeLocalClientAccessInfo GetRuntimeInstanceImpl() => new MonRuntimeLocalClientAccessInfo(this);

        /// <summary>
        /// Référence sur le rôle.
        /// </summary>
        [MonObjectReference()]
        public MonRole Role => _role;

        /// <summary>
        /// Les droits d’accès sur un objet de configuration.
        /// </summary>
        [MonPermission(IsDynamic = true)]
        [DisplayName("Permissions")]
        [MonCallerAccess()]
        public MonClientAccessPermissions Permissions
        {
            // A plain field access; the property's attributes carry the permission and
            // caller-access rules.
            get => _permissions;
            set => _permissions = value;
        }

        [MonAspectSettings(RelatedProperties = new[] { nameof(Permissions) })]
        private MonClientAccessPermissions _permissions;
    }
}
