/*
 * Rebuilds an array of polling blocks so that it holds both the address and tag pairs already
 * packed into the blocks and a batch of new ones. Each block's ObjectPairs are flattened into
 * (prototype, tags) tuples, and the new tuples are appended after them. The whole list then goes
 * to PackingBlocks with the given block size, and the result replaces the caller's array through
 * the ref parameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Briretec.Mos.Core.DataModel;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.DataAddress
{
    internal partial class MonBlockDataAddressUtils
    {
        /// <summary>
        /// Add new data address objects(tuples) to existing blocks or create new one
        /// </summary>
        /// <param name="blocks"></param>
        /// <param name="blockSize"></param>
        /// <param name="newAddresses"></param>
        internal static void AddAddressToExistsBlocks(
            [NotNull] ref MonPollingBlock[] blocks,
            ushort blockSize, 
            [NotNull] Tuple<IMonByteBlockDataAddressPrototype, List<IMonSomeTag>>[] newAddresses)
        {
            if (blocks == null)
            {
                throw new ArgumentNullException(nameof(blocks));
            }

            if (newAddresses == null)
            {
                throw new ArgumentNullException(nameof(newAddresses));
            }

            var addressAndTags =
                new List<Tuple<IMonByteBlockDataAddressPrototype, List<IMonSomeTag>>>();
            // The prototype is the second item of each pair's key and the tag list is its value,
            // so existing entries are listed before the new ones.
            foreach (var pair in blocks.SelectMany(x => x.ObjectPairs))
            {
                addressAndTags.Add(new Tuple<IMonByteBlockDataAddressPrototype, List<IMonSomeTag>>(pair.Key.Item2, pair.Value));
            }

            foreach (var tuple in newAddresses)
            {
                addressAndTags.Add(new Tuple<IMonByteBlockDataAddressPrototype, List<IMonSomeTag>>(tuple.Item1, tuple.Item2));
            }

            // If PackingBlocks returns null, the throw runs before the assignment, so the caller's
            // array is left as it was.
            blocks = PackingBlocks(addressAndTags.ToArray(), blockSize) ?? throw new InvalidOperationException();
        }
    }
}
