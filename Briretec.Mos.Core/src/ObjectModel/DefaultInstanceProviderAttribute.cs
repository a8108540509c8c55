using System;

namespace Briretec.Mos.Core.ObjectModel
{
    /// <summary>
    /// Names the type that provides the default instance of the marked class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class DefaultInstanceProviderAttribute : Attribute
    {
        public DefaultInstanceProviderAttribute(Type providerType)
        {
            ProviderType = providerType ?? throw new ArgumentNullException(nameof(providerType));
        }

        public Type ProviderType { get; }
    }
}
