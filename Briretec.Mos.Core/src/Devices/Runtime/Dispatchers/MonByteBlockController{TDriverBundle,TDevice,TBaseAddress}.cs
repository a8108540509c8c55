/*
 * Builds the read blocks for byte-addressed tags from ValidAddressesWithInfo, which the base class
 * refreshes just before PrepareCore calls this. Non-array addresses, sorted by start, are packed
 * into windows of MaxBlockSize bytes, and each window opens at the first address not yet placed.
 * Every array address gets a block of its own. The derived class supplies the block size and
 * builds each block through CreateBlock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Briretec.Mos.Core.Devices.Runtime.Blocks;
using Briretec.Mos.Core.DataAddress;

namespace Briretec.Mos.Core.Devices.Runtime.Dispatchers
{
	public abstract class MonByteBlockController<TDriverBundle, TDevice, TBaseAddress> : MonBlockController<TDriverBundle, TDevice, TBaseAddress, MonScanInfo<TDriverBundle, TDevice>>
		where TBaseAddress : IMonByteBlockDataAddressPrototype
		where TDevice : IMonDevicePrototype
	{
		protected MonByteBlockController(uint updateRate, IMonRuntimeBlockDevice owner) : base(updateRate, owner)
		{
		}
		protected override MonAddressBlock<TDriverBundle, TDevice, TBaseAddress>[] GenerateBlocks(MonAddressBlock<TDriverBundle, TDevice, TBaseAddress>[] prevBlocks, CancellationToken сancellationToken)
		{
			var blocks = new List<MonAddressBlock<TDriverBundle, TDevice, TBaseAddress>>();

			// Addresses already placed in a block; the outer loop skips these. Tuple equality
			// compares both items, so lookups match by value.
			var hash = new HashSet<Tuple<IMonByteBlockDataAddressPrototype, MonDispatcherAddressInfo>>();
			var notArrayAddresses = ValidAddressesWithInfo.Select(x => new Tuple<IMonByteBlockDataAddressPrototype, MonDispatcherAddressInfo>((IMonByteBlockDataAddressPrototype)x.Item1, x.Item2)).Where(x => !x.Item1.DataType.IsArray).OrderBy(x => x.Item1.StartAddress).ToArray();
			// Addresses still waiting for a block; each one moves from here to hash once it is
			// placed.
			var hashFromNotArrayAddresses = new HashSet<Tuple<IMonByteBlockDataAddressPrototype, MonDispatcherAddressInfo>>(notArrayAddresses);

			foreach (var address in notArrayAddresses)
			{
				сancellationToken.ThrowIfCancellationRequested();
				if (hash.Contains(address))
				{
					continue;
				}
				// Once every address is placed, the remaining sorted entries need no look.
				if (hashFromNotArrayAddresses.Count == 0)
				{
					break;
				}
				var startAddr = address.Item1.StartAddress;
				// The window is half-open. With MaxBlockSize 100 and a start of 10, an address
				// ending at 109 fits, and one ending at 110 does not.
				var endAddr = startAddr + MaxBlockSize;

				var addressesGroups = new Dictionary<TBaseAddress, MonBlockAddressInfo>();

				foreach (var item in hashFromNotArrayAddresses)
				{
					// Collecting stops at the first remaining address outside the window, so any
					// address after it waits for a later block.
					if (item.Item1.StartAddress < startAddr || item.Item1.EndAddress >= endAddr)
					{
						// An address longer than MaxBlockSize gets a block of its own.
						if (addressesGroups.Count == 0)
						{
							// For example, with MaxBlockSize 100, an address spanning 10 to 250
							// gives endAddr 251 and a block holding only that address.
							endAddr = (uint)(item.Item1.EndAddress + 1);
							addressesGroups.Add((TBaseAddress)item.Item1, new MonBlockAddressInfo(item.Item2.Tags.Count, item.Item2));
						}
						break;
					}

					addressesGroups.Add((TBaseAddress)item.Item1, new MonBlockAddressInfo(item.Item2.Tags.Count, item.Item2));
				}
				// Moving placed addresses out of the remaining set keeps them from joining a
				// second block.
				foreach (var element in addressesGroups)
				{
					var t = hashFromNotArrayAddresses.First(x => object.Equals(x.Item1, element.Key));
					hashFromNotArrayAddresses.Remove(t);
					hash.Add(t);
				}

				var block = CreateBlock(startAddr, endAddr, addressesGroups, false);
				blocks.Add(block);
			}

			var arrayAddresses = ValidAddressesWithInfo.Select(x => new Tuple<TBaseAddress, MonDispatcherAddressInfo>(x.Item1, x.Item2)).Where(x => x.Item1.DataType.IsArray).OrderBy(x => x.Item1.StartAddress);

			// Array blocks carry 0 as both bounds; only the array flag and their single address
			// describe them.
			blocks.AddRange(arrayAddresses.Select(info => CreateBlock(0, 0, new Dictionary<TBaseAddress, MonBlockAddressInfo>() { { info.Item1, new MonBlockAddressInfo(info.Item2.Tags.Count, info.Item2) } }, true)));

			return blocks.ToArray();
		}
		protected abstract MonByteBlock<TDriverBundle, TDevice, TBaseAddress> CreateBlock(uint stratAddress, uint endAddress, IDictionary<TBaseAddress, MonBlockAddressInfo> addresses, bool isArrayByteBlock = false);
		public abstract uint MaxBlockSize { get; }
	}
}
