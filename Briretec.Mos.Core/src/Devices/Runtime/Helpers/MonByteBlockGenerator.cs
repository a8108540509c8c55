using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using MoreLinq;
using Briretec.Mos.Core.DataAddress;

namespace Briretec.Mos.Core.Devices.Runtime.Helpers
{
    /// <summary>
    /// генератор блоков байт
    /// </summary>
    public static class MonByteBlockGenerator
    {
        /// <summary>
        /// генерировать блоки байт из адресов (необязательно сплошной, но ограниченный упорядоченный массив байт)
        /// </summary>
        /// <typeparam name="TBlock">тип блока (группы)</typeparam>
        /// <typeparam name="TPayload">тип полезных данных, относящихся к адресу</typeparam>
        /// <typeparam name="TBaseAddress">тип базового адреса</typeparam>
        /// <typeparam name="TSource">тип уникального ключа, к которому привязаны полезные данные</typeparam>
        /// <param name="sourceItems">адреса для генерации</param>
        /// <param name="maxBlockSize">максимальный размер блока в памяти</param>
        /// <param name="getAddress">метод извлечения базового адреса из source адреса</param>
        /// <param name="createPayload">генератор полезных данных, привязанных к адресу</param>
        /// <param name="createBlock">создать блок памяти</param>
        /// <param name="allowGaps">включить в состав блока возможные пробелы (холостые байты) между разобщенными адресами</param>
        /// <param name="cancellationToken">токен отменены выполнения</param>
        public static IEnumerable<TBlock> Generate<TSource, TBaseAddress, TPayload, TBlock>(
            IEnumerable<TSource> sourceItems,
            uint maxBlockSize,
            Func<TSource, TBaseAddress> getAddress,
            Func<TSource, TPayload> createPayload,
            Func<OrderedDictionary, bool, TBlock> createBlock,
            bool allowGaps,
            CancellationToken cancellationToken) where TBaseAddress : IMonByteBlockDataAddressPrototype
        {
            // Scalars are packed into blocks first; array and variable-size addresses are appended
            // after, one per block.
            var blocks = new List<TBlock>();

            // всевозможные последовательности массива адресов не компактифицируемые массивами
            var normalSourceArray = sourceItems.Where(x => !getAddress(x).DataType.IsArray && !getAddress(x).DataType.HasVariableSize)
                .OrderBy(x => getAddress(x).StartAddress)
                .ToArray();

            // Tracks addresses already placed so later items inside a built block are skipped.
            var passedAddresses = new HashSet<IMonByteBlockDataAddressPrototype>(normalSourceArray.Length);
            var unpackedElements = new OrderedDictionary(normalSourceArray.Length);
            // Throws if two source items give equal addresses, since OrderedDictionary rejects
            // duplicate keys.
            normalSourceArray.ForEach(x => unpackedElements.Add(getAddress(x), x));

            foreach (var item in normalSourceArray)
            {
                cancellationToken.ThrowIfCancellationRequested();
                // те адреса, что мы уже упаковали пропускаем
                if (passedAddresses.Contains(getAddress(item)))
                {
                    continue;
                }

                // Defensive end once every scalar address is placed.
                if (unpackedElements.Count == 0)
                {
                    break;
                }

                // тут собираются адреса для группы в порядке возрастания
                var startAddress = getAddress(item).StartAddress;
                // The block covers startAddress up to but not including endAddress; for start 100
                // and maxBlockSize 16 an address must end at 115 or below. A first address that
                // ends later gets a block of its own.
                var endAddress = startAddress + maxBlockSize;
                var groupElements = new OrderedDictionary(unpackedElements.Count);
                IMonByteBlockDataAddressPrototype? lastPassedAddress = null;
                // The remaining candidates are in ascending start order, so the first unplaced
                // item is the block's start.
                foreach (System.Collections.DictionaryEntry addressItem in unpackedElements)
                {
                    var address = (IMonByteBlockDataAddressPrototype)addressItem.Key;

                    // gaps are not allowed - break
                    if (!allowGaps && lastPassedAddress != null && (long)address.StartAddress - lastPassedAddress.EndAddress > 1)
                    {
                        break;
                    }

                    // overflowing - break
                    if (address.StartAddress < startAddress || (lastPassedAddress != null && address.EndAddress >= endAddress))
                    {
                        break;
                    }

                    var payload = createPayload((TSource)addressItem.Value);
                    groupElements.Add(address, payload);
                    lastPassedAddress = address;
                }

                // убираем пропущенные адреса в группу из кандидатов
                foreach (System.Collections.DictionaryEntry groupAddress in groupElements)
                {
                    var address = (IMonByteBlockDataAddressPrototype)groupAddress.Key;
                    // Removed after the scan because the dictionary cannot change while it is
                    // enumerated.
                    unpackedElements.Remove(address);
                    passedAddresses.Add(address);
                }

                // добавляем поднабор адресов как группу
                var groupItem = createBlock(groupElements, false);
                blocks.Add(groupItem); // включить группу
            }

            // адреса для поочередной генерации массивов
            var arraySourceArray = sourceItems.Where(x => getAddress(x).DataType.IsArray || getAddress(x).DataType.HasVariableSize)
                .OrderBy(x => getAddress(x).StartAddress);

            // добавляем все массивные адреса поочередно как группу
            var arrayGroupItems = arraySourceArray.Select(item =>
            {
                var payload = createPayload(item);
                var groupElements = new OrderedDictionary { { getAddress(item), payload } };
                return createBlock(groupElements, true);
            });
            // One block per array address, in ascending start order, with isArray true.
            blocks.AddRange(arrayGroupItems);

            return blocks;
        }
    }
}
