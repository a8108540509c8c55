using System;
using Briretec.Mos.Core.Runtime;

namespace Briretec.Mos.Stores.Runtime.Common
{
    /// <summary>
    /// Represents a password property in runtime environment.
    /// </summary>
    public sealed class MonRuntimeStoreProviderPasswordProperty :
        MonRuntimeDesignProperty
    {
        #region Instantiation

        /// <summary>
        /// Constructs a instance.
        /// </summary>
        /// <param name="runtimeStoreProvider">A runtime store provider.</param>
        public MonRuntimeStoreProviderPasswordProperty(
            IMonRuntimeObject runtimeStoreProvider)
            : base(runtimeStoreProvider)
        {
            _runtimeStoreProvider = runtimeStoreProvider;
        }

        /// <summary>
        /// A password property whose changes need the given permissions; nothing here checks them.
        /// </summary>
        public MonRuntimeStoreProviderPasswordProperty(
            IMonRuntimeObject runtimeStoreProvider, Enum[] permissions)
            : this(runtimeStoreProvider)
        {
        }

        #endregion

        #region Overridable methods

        /// <summary>
        /// Converts outside value to inside value in the property.
        /// </summary>
        /// <param name="sourceValue">An outside value.</param>
        /// <returns>A converted value.</returns>
        protected override object ConvertTo(
            object sourceValue)
        {
            // Any outside value is replaced with a fixed placeholder, so the stored password is
            // never shown through this property.
            return "(Secret)";
        }

        /// <summary>
        /// Converts inside value to outside value in the property.
        /// </summary>
        /// <param name="actualValue">An inside value.</param>
        /// <returns>A converted value.</returns>
        protected override object ConvertBack(
            object actualValue)
        {
            // Inside values pass through unchanged, so a password that is entered is written as it
            // was typed even though reads only ever return the placeholder.
            return actualValue;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the property name.
        /// </summary>
        public override string Name
        {
            // The name is fixed instead of being taken from a property on the provider, so only
            // one password property per provider can be told apart by name.
            get { return "Password"; }
        }

        /// <summary>
        /// Gets whether the property is read only.
        /// </summary>
        public override bool IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Gets the object type for the value.
        /// </summary>
        public override Type ObjectType
        {
            get { return typeof(string); }
        }

        /// <summary>
        /// Gets whether this entry is required to commit after modification.
        /// </summary>
        public override bool CommitIsRequired
        {
            // A password change takes effect only after a commit.
            get { return true; }
        }

        #endregion

        /// <summary>
        /// A source of this entry.
        /// </summary>
        private readonly IMonRuntimeObject _runtimeStoreProvider;
    }
}
