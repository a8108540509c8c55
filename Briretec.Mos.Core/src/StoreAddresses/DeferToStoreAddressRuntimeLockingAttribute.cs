using System;

namespace Briretec.Mos.Core.StoreAddresses
{
    /// <summary>
    /// Marks a store address member whose runtime locking is left to the owning time series.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class DeferToStoreAddressRuntimeLockingAttribute : Attribute
    {
    }
}
