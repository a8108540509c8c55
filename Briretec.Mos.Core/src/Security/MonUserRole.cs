/*
 * Represents one role granted to a user: an object owned by a MonUser whose stamp ID is taken from
 * the granted role, while `_role` keeps the role itself. It produces a MonUserRolePrototype for
 * copying and a MonRuntimeUserRole for run time. Clearing the Role reference makes the parent user
 * revoke that role. Entries of the super user count as static, and CreateSuperUserRole builds the
 * super user's entry with a predefined serial number.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.Collections;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Security.Runtime;
using Briretec.Mos.Core.Utils;

#pragma warning disable 169

namespace Briretec.Mos.Core.Security
{
    [SuppressMessage("ReSharper", "ConditionalAccessQualifierIsNonNullableAccordingToAPIContract"),
     SuppressMessage("ReSharper", "ConditionIsAlwaysTrueOrFalse")]
    public sealed partial class MonUserRole :
        MonStampIdObject<MonUser, MonRuntimeUserRole, MonUserRolePrototype>, IMonIndexInfoProvider
    {
        /// <summary>
        /// The aspect settings tie this reference field to the public Role property, whose name is
        /// what ResetReferenceHandler checks.
        /// </summary>
        [MonObjectReference, MonAspectSettings(RelatedProperties = new[] {nameof(Role)})]
        private MonRole _role;

        /// <summary>
        /// The ID is derived from the role, so an entry's ID follows from which role it grants.
        /// </summary>
        internal MonUserRole(IMonContext context, MonRole role, MonInstanceOptions options)
            : base(context, MonStampId.CreateFrom(role), options)
        {
            _role = role;
        }

        // The stored data leaves out the ID of a stamp-ID object (it is the role's stamp), so
        // this is the constructor an object is read through.
        [Newtonsoft.Json.JsonConstructor]
        private MonUserRole(MonRole role, MonObjectStamp stamp)
            : base(MonStampId.CreateFrom(role), stamp)
        {
            _role = role;
        }

        /// <summary>
        /// Any child-collection change notification for this object is rejected.
        /// </summary>
        protected override void ChildItemsChangedCoreHandler
            (object sender, IMonCollectionChangedArgs<IMonTrackingObject> args)
        {
            throw new NotSupportedException();
        }

        protected override void ResetReferenceHandler(System.Reflection.PropertyInfo propertyInfo)
        {
            base.ResetReferenceHandler(propertyInfo);

            // After the base reset, a cleared Role reference removes the whole grant from the
            // parent user instead of leaving an entry without a role.
            if (propertyInfo.Name == nameof(Role))
                Parent.RevokeRole(Role);
        }

        public override MonUserRolePrototype GetKnownPrototype(MonPrototypeSettings settings)
            => new MonUserRolePrototype(this, settings);

        /// <summary>
        /// Only entries whose parent user has the super user's ID are reported as static.
        /// </summary>
        public override bool IsStatic => (MonIdBase) Parent?.ID == MonUser.SuperUserId;

        internal static MonUserRole CreateSuperUserRole(Guid uuid, MonRole adminRole)
        {
            // The serial number is looked up by the super user's ID text followed by the super
            // role's ID text.
            long serialNumber = MonObjectStamp.PredefinedSerialNumbers.GetByFirst
                (MonUser.SuperUserId.Text + MonRole.SuperUserRoleId.Text);

            var stamp = new MonObjectStamp(uuid, serialNumber);

            var result = new MonUserRole(adminRole, stamp);

            // Marked unchanged so that this predefined entry is not treated as a new, pending
            // change.
            result.State.SetAsUnchanged();

            return result;
        }

        protected override MonRuntimeUserRole GetRuntimeInstanceImpl()
            => new MonRuntimeUserRole(this);

        [MonObjectReference]
        public MonRole Role => _role;
    }
}
