using System;

namespace Briretec.Mos.Stores.Common
{
    /// <summary>
    /// States the licence level a store class needs and who words its licence messages. The licence
    /// itself is checked by the store's runtime (see the licence manager); this mark passes nothing.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class MonLicenseAspectAttribute : Attribute
    {
        public MonLicenseAspectAttribute(MonStoreLicenseFlag flag, Type messageProviderType)
        {
            Flag = flag;
            MessageProviderType = messageProviderType;
        }

        public MonStoreLicenseFlag Flag { get; }

        public Type MessageProviderType { get; }
    }
}
