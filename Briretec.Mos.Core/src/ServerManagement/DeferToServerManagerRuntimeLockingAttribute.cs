using System;

namespace Briretec.Mos.Core.ServerManagement
{
    /// <summary>
    /// Marks a server manager member whose runtime locking is left to the server manager runtime.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class DeferToServerManagerRuntimeLockingAttribute : Attribute
    {
    }
}
