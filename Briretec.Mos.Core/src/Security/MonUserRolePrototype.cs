/*
 * Captures a user-role entry so it can be recreated later, storing the role as a weak path instead
 * of an object reference. On recreation the path is resolved against the new owner's context to a
 * similar role, and the entry is produced by granting that role to the owner.
 */
using System;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Properties;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.Security
{
    public sealed class MonUserRolePrototype : MonObjectPrototype<MonUser, MonUserRole, MonStampId>
    {
        internal MonUserRolePrototype([NotNull] MonUserRole original, MonPrototypeSettings settings)
            : base(original, settings)
        {
            // The path is taken from the original role at capture time.
            RolePath = MonPathUtils.GetObjectWeakPath(original.Role);
        }

        /// <summary>
        /// Used for deserialization
        /// </summary>
        [JsonConstructor]
        private MonUserRolePrototype
        (MonStampId originalId, IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings,
            MonWeakPath rolePath) : base(originalId, childPrototypes, settings)

        {
            RolePath = rolePath;
        }

        protected override MonUserRole CreateObject
            (MonUser owner, MonStampId newId, MonInstanceOptions options)
        {
            // If no similar role exists in the owner's context, creation fails and the message
            // names the last ID in the stored path.
            var matchingRole = MonPathUtils.FindSimilarObject<MonRole>(RolePath, owner.Context);
            if (matchingRole == null)
                throw new InvalidOperationException(string.Format
                    (Resources.Error_MonUserRolePrototype_UnableToFindRoleWithId,
                     MonPathUtils.LastId(RolePath)));
            return owner.GrantRoleInternal(matchingRole, options);
        }

        public MonWeakPath RolePath { get; private set; }
    }
}
