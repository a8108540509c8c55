using System;
using Briretec.Mos.Core.Json;

namespace Briretec.Mos.Server
{
    using Newtonsoft.Json;
    using Briretec.Mos.Core.Transactions;

    /// <summary>
    /// <see cref="MonChangeLogItem"/> container class, to ensure array serialization works the old way.
    /// </summary>
    internal class MonChangelogFile
    {
        /// <summary>
        /// Ctor.
        /// </summary>
        /// <param name="changes">Contained changes</param>
        public MonChangelogFile(MonChangeLogItem[] changes)
        {
            // The array is stored as given, not copied, so later changes to it show through
            // Changes.
            this.Changes = changes;
        }

        /// <summary>
        /// Contained changes.
        /// </summary>
        public MonChangeLogItem[] Changes { get; private set; }
    }

    /// <summary>
    /// Represents a change to a database, stored as a changelog item.
    /// </summary>
    internal class MonChangeLogItem
    {
        /// <summary>
        /// Ctor. Assigns a random UID to the new changelog item.
        /// </summary>
        private MonChangeLogItem()
        {
            // Every instance built through this constructor gets a fresh random Uid, so two items
            // made this way never share an ID in practice; the initial dummy item has one too.
            Uid = Guid.NewGuid();
        }

        /// <summary>
        /// Initializes a new <see cref="MonChangeLogItem"/> with the given parameters.
        /// </summary>
        /// <param name="descriptor">Transaction descriptor</param>
        /// <param name="uid">Unique ID</param>
        [JsonConstructor]
        private MonChangeLogItem(MonTransactionDescriptor descriptor, Guid uid)
        {
            // Changelog items must have a UID
            if (uid == Guid.Empty)
                throw new ArgumentException(Properties.Resources.Error_MonChangeLogItem_BadChangelogItemUid, "uid");

            // Descriptor is not null-checked here, unlike the public constructor, so an item read
            // back from JSON may carry a null Descriptor.
            this.Descriptor = descriptor;
            this.Uid = uid;
        }

        /// <summary>
        /// Initializes an instance with the given <see cref="MonTransactionDescriptor"/>.
        /// </summary>
        /// <param name="descriptor">The transaction descriptor describing this change item</param>
        public MonChangeLogItem(MonTransactionDescriptor descriptor) : this()
        {
            if (descriptor == null)
                throw new ArgumentNullException("descriptor");

            // Runs after this() has already assigned the Uid, so the item keeps that random ID.
            this.Descriptor = descriptor;
        }

        /// <summary>
        /// Provides the initial, dummy changelog item.
        /// </summary>
        /// <returns>The dummy changelog item</returns>
        internal static MonChangeLogItem GetInitialLogItem()
        {
            // The dummy item has a Uid but a null Descriptor, so code that reads Descriptor must
            // allow for it.
            return new MonChangeLogItem();
        }

        /// <summary>
        /// Describes the change.
        /// </summary>
        public MonTransactionDescriptor Descriptor { get; private set; }

        /// <summary>
        /// Unique ID.
        /// </summary>
        [JsonConverter(typeof(MonGuidToBase64JsonConverter))]
        public Guid Uid { get; private set; }
    }
}
