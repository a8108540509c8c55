using System;
using System.Collections.Generic;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;

namespace Briretec.Mos.Core.Security
{
    /// <summary>
    ///     Mos <see cref="MonUser" /> collection.
    /// </summary>
    public sealed class MonUserCollection : MonOrderedObjectContainer<MonTextId, MonUser, MonSecurityManager>
    {
        internal MonUserCollection(MonSecurityManager owner, IEnumerable<MonUser> users)
            : base(owner, users, MonInternalCollectionKind.SimpleCollection)
        {
        }

        /// <summary>
        ///     Called before new user <paramref name="item" /> is removed.
        /// </summary>
        /// <param name="item">The user.</param>
        /// <param name="explicit">The value which indicates whether <paramref name="item" /> is removed explicitly.</param>
        protected override void BeforeRemoveInterceptor(MonUser item, bool @explicit)
        {
            // Only explicit removals are blocked, so the superuser can still leave the collection
            // through a removal that is not explicit. Removing any other user is never stopped
            // here.
            if (@explicit && MonUser.IsSuperUser(item))
            {
                throw new InvalidOperationException(string.Format(Resources.Error_SuperuserCannotBeDeleted,
                    MonUser.SuperUserId));
            }
        }
    }
}
