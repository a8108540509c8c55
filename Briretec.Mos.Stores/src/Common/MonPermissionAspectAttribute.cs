using System;
using Briretec.Mos.Core.Permissions;

namespace Briretec.Mos.Stores.Common
{
    /// <summary>
    /// States the store permission a user needs to create instances of a store class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class MonPermissionAspectAttribute : Attribute
    {
        public MonPermissionAspectAttribute(MonStorePermissions permissions)
        {
            StorePermissions = permissions;
        }

        public MonStorePermissions StorePermissions { get; }
    }
}
