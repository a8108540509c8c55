using System;

namespace Briretec.Mos.Core.Transactions
{
    /// <summary>
    /// Settings of the transactions opened by a member: whether they are hidden from the user's
    /// history, and the interceptor that rewrites their descriptor before it is written to the
    /// change log.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public class MonTransactionSettings : Attribute
    {
        /// <summary>
        /// The settings of members that declare none.
        /// </summary>
        public static readonly MonTransactionSettings Default = new MonTransactionSettings();

        /// <summary>
        /// Hidden transactions are left out of the history shown to the user and of the client's
        /// synchronization with the server.
        /// </summary>
        public bool Hide { get; set; }

        /// <summary>
        /// A <see cref="MonDescriptorInterceptor"/> type, or null.
        /// </summary>
        public Type WriteInterceptor { get; set; }
    }
}
