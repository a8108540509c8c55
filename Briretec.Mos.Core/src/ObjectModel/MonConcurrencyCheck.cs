using Briretec.Mos.Core.Annotations;
using Newtonsoft.Json;
using System;

namespace Briretec.Mos.Core.ObjectModel
{
    /// <summary>
    /// This class represents a single concurrency check between the original object and its latest persisted code in a collection.
    /// It is passed when a collection instance is being deserialized from JSON or the collection has been cloned.
    /// </summary>
    public class MonConcurrencyCheck
    {
        /// <summary>
        /// A descriptor that skips a concurrency check for the index.
        /// </summary>
        public static readonly MonConcurrencyCheck Skip = new MonConcurrencyCheck(-1);

        /// <summary>
        /// Used only for Skip, where Index is -1 and Uid is null.
        /// </summary>
        private MonConcurrencyCheck(int index)
        {
            this.Index = index;
        }

        /// <summary>
        /// Public checks need a non-negative index and a stamp; the negative index is reserved for
        /// Skip.
        /// </summary>
        public MonConcurrencyCheck(int index, [NotNull]MonObjectStamp uid)
        {
            if (uid == null) throw new ArgumentNullException(nameof(uid));
            if (index < 0) throw new ArgumentOutOfRangeException(nameof(index));
            this.Index = index;
            this.Uid = uid;
        }

        /// <summary>
        /// The unused third parameter keeps this signature apart from the public one, letting JSON
        /// restore Skip (index -1, null uid) without the validation.
        /// </summary>
        [JsonConstructor]
        private MonConcurrencyCheck(int index, [NotNull]MonObjectStamp uid, bool fiction)
        {
            this.Index = index;
            this.Uid = uid;
        }

        /// <summary>
        /// An index for concurrency check.
        /// </summary>
        public int Index { get; }

        /// <summary>
        /// An optimized instance identifier of the original to be compared.
        /// </summary>
        [CanBeNull]
        public MonObjectStamp Uid { get; }
    }
}
