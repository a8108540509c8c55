using System;

namespace Briretec.Mos.Core.Localization
{
    /// <summary>
    /// Names the resource that holds the display name of the marked member; Key is the name shown
    /// when the resource has no such entry.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class DisplayNameResourceAttribute : Attribute
    {
        public DisplayNameResourceAttribute(Type resourceType, string resourceName)
        {
            ResourceType = resourceType;
            ResourceName = resourceName;
        }

        public Type ResourceType { get; }

        public string ResourceName { get; }

        public string Key { get; set; }
    }
}
