namespace Briretec.Mos.Core.Transactions {
    /// <summary>
    /// Subclasses override Update to adjust a descriptor in place; it returns nothing.
    /// </summary>
    public abstract class MonDescriptorInterceptor {
        /// <summary>
        /// Updates the specified MonTransactionDescriptor.
        /// </summary>
        /// <param name="d">The MonTransactionDescriptor.</param>
        public abstract void Update(MonTransactionDescriptor d);
    }
}
