/*
 * Holds the set of tags that read one polled address, together with its obtainer info and an index
 * descriptor.
 */
using System;
using System.Collections.Generic;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;
using Briretec.Mos.Core.ObjectModel.Collections;

namespace Briretec.Mos.Core.Devices.Runtime.PollingGroups
{
    public sealed class MonPollingAddressInfo : IMonIndexInfoProvider
    {
        public MonPollingAddressInfo(IMonSomeTag tag, MonObtainerAddressInfo info)
            : this(new[] { tag }, info)
        {
        }

        /// <summary>
        /// Defaults to a MonHybridIndexInfo built with 1, and can be replaced through the setter.
        /// </summary>
        public IMonIndexInfo Index { get; set; } = new MonHybridIndexInfo(1);

        public MonPollingAddressInfo(IEnumerable<IMonSomeTag> tags, MonObtainerAddressInfo info)
        {
            // Copies the tags into a list owned by this object, so that attach and detach change
            // this list and not the caller's sequence.
            Tags = new List<IMonSomeTag>(tags);
            // The address info is required, while the tags sequence is not checked here.
            AddressInfo = info ?? throw new ArgumentNullException(nameof(info));
        }


        public int TagCount => Tags.Count;

        public IList<IMonSomeTag> Tags { get; }

        public MonObtainerAddressInfo AddressInfo { get; }
    }
}
