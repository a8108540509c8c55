/*
 * Captures a role's client access grant as a prototype that stores a weak path to the role and a
 * permissions value, so the grant can be rebuilt in another context. A prototype comes from an
 * existing access info, from a role with no permissions yet, or from JSON. CreateObject looks up
 * the role by its path in the owner's context and asks the owner to create the entry. Fill checks
 * the role again in the new object's context and copies the permissions. Equality and hashing use
 * only the role path and the permissions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Briretec.Common.Utils;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Properties;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.Security
{
    [MonObjectMetadata(typeof(MonObjectMetadata), "LocalClientAccessInfoPrototypeProperties", "LocalClientAccessInfoPrototypePropertiesOrder")]
    public class MonLocalClientAccessInfoPrototype : MonObjectPrototype<IMonLocalClientAccessObject, MonLocalClientAccessInfo, MonStampId>, INotifyPropertyChanged, IMonLocalClientAccessInfoPrototype
    {
        internal MonLocalClientAccessInfoPrototype(MonLocalClientAccessInfo original, MonPrototypeSettings settings) : base(original, settings)
        {
            RolePath = original.Role.GetObjectWeakPath();
            Permissions = original.Permissions;
        }

        /// <summary>
        /// A new grant has no child prototypes and no permissions, and its id comes from the role.
        /// </summary>
        public MonLocalClientAccessInfoPrototype(MonPrototypeSettings settings, MonRole role) : base(MonStampId.CreateFrom(role), Array.Empty<IMonObjectPrototype>(), settings)
        {
            RolePath = role.GetObjectWeakPath();
            Permissions = MonClientAccessPermissions.None;
        }

        /// <summary>
        /// Permissions is not a constructor parameter here, so it stays at its default until the
        /// serializer sets it through the public setter.
        /// </summary>
        [JsonConstructor]
        private MonLocalClientAccessInfoPrototype(MonStampId originalId, IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings, MonWeakPath rolePath) : base(originalId, childPrototypes, settings)
        {
            RolePath = rolePath;
        }

        protected override void Fill(MonLocalClientAccessInfo newObject)
        {
            base.Fill(newObject);

            // Fill throws if the role cannot be found in the new object's context. The message
            // shows only the last id of the path.
            if (MonPathUtils.FindSimilarObject<MonRole>(RolePath, newObject.Context) == null)
            {
                throw new InvalidOperationException(string.Format(Resources.Error_MonUserRolePrototype_UnableToFindRoleWithId, MonPathUtils.LastId(RolePath)));
            }

            newObject.Permissions = Permissions;
        }

        protected override MonLocalClientAccessInfo CreateObject(IMonLocalClientAccessObject owner, MonStampId newId, MonInstanceOptions options)
        {
            MonRole role = MonPathUtils.FindSimilarObject<MonRole>(RolePath, owner.Context);

            if (role == null)
            {
                throw new InvalidOperationException(string.Format(Resources.Error_MonUserRolePrototype_UnableToFindRoleWithId, MonPathUtils.LastId(RolePath)));
            }

            // The owner must implement the internal interface, or this cast throws
            // InvalidCastException.
            return ((IMonSpecialClientAccessObjectInternal)owner).CreatePermissionInternal(role, options);
        }

        /// <summary>
        /// Original id and child prototypes are ignored here, so prototypes taken from different
        /// originals are equal when their role path and permissions match.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is MonLocalClientAccessInfoPrototype other))
            {
                return false;
            }

            if (RolePath != other.RolePath)
            {
                return false;
            }

            if (Permissions != other.Permissions)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The hash uses the same two values as Equals, so equal prototypes get equal hashes.
        /// </summary>
        public override int GetHashCode()
        {
            List<object> itemsToHash = new List<object>();

            itemsToHash.AddRange(new object[]
            {
                RolePath,
                Permissions
            });

            return BriretecUtils.GetCustomHashCode(itemsToHash);
        }

        public MonWeakPath RolePath { get; private set; }

        private MonClientAccessPermissions _permissions;

        public MonClientAccessPermissions Permissions
        {
            get => _permissions;
            set
            {
                // Assigning the current value again raises no event.
                if (value == _permissions)
                {
                    return;
                }

                _permissions = value;

                RaisePropertyChanged(nameof(Permissions));
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            // With no subscribers, the null-conditional call skips the invoke.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
