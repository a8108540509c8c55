/*
 * Holds up to sectionSize items in an array whose null entries are free slots, and numbers each
 * placed item globally as Index times section size plus its offset. SetSlot writes into the lowest
 * free offset and advances a cached next index. ResetSlot frees a slot and pulls that index back,
 * and ChangedIndex renumbers items when the section moves. UpdateSlot with restore writes items at
 * offsets taken from their own slot numbers without touching the counters, so
 * RefreshInternalFields must run afterwards to rebuild the free count and next index. Every
 * placement, reset or update sets a change flag that only AsUnchanged clears.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using Briretec.Common.Infrastructure.Errors;
using Briretec.Mos.Core.Annotations;

namespace Briretec.Mos.Core.DataModel.Buffer
{
    /// <summary>
    /// Секция буфера данных. Композиция безопасных слотов.
    /// </summary>
    /// <typeparam name="TItem"></typeparam>
    public class MonDataSection<TItem> : IDisposable
        where TItem : IMonSlotIndexHolder
    {
        /// <summary>
        /// Slot number of an item that is not placed; SetSlot requires it and ResetSlot writes it
        /// back.
        /// </summary>
        public const int UNDEFINED_SLOT_NUMBER = -1;
        [ItemCanBeNull]
        private readonly TItem[] _internalArray;
        private readonly int _sectionSize;

        /// <summary>
        /// The lowest free offset, or int.MaxValue when the section is full.
        /// </summary>
        private int _nextSlotIndex;
        /// <summary>
        /// Equals the number of null entries, except between restore writes and
        /// RefreshInternalFields.
        /// </summary>
        private int _freeSlotCount;
        private bool _hasChanges;
        private bool _disposed;

        /// <summary>
        /// Conctructor
        /// </summary>
        /// <param name="index"></param>
        /// <param name="sectionSize"></param>
        public MonDataSection(int index, int sectionSize)
        {
            _sectionSize = sectionSize;
            _internalArray = new TItem[sectionSize];
            _freeSlotCount = sectionSize;
            Index = index;
        }

        public void Dispose()
        {
            _disposed = true;
        }

        private void ThrowIfDisposed()
        {
            if (_disposed)
            {
                throw new ObjectDisposedException("Buffer was disposed");
            }
        }

        /// <summary>
        /// Размещает объект в безопасном слоте.
        /// Меняет значения индексов индикаторов в списках смещений за одну операцию.
        /// </summary>
        /// <param name="item"></param>
        public void SetSlot(TItem item)
        {
            ThrowIfDisposed();

            if (!CanBeUsed)
            {
                throw new InvalidOperationException("The slots is already filled");
            }

            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }

            if (item.SlotNumber != UNDEFINED_SLOT_NUMBER)
            {
                throw new ArgumentException("The item already contains the slot index");
            }

            if (_internalArray[_nextSlotIndex] != null)
            {
                throw new SomethingWentWrongException("Bad next slot index. Slot is already filled");
            }

            _internalArray[_nextSlotIndex] = item;
            // Section 2 of size 10 filling offset 4 gives slot number 24.
            item.SlotNumber = Index * _sectionSize + _nextSlotIndex;
            _freeSlotCount--;
            _hasChanges = true;

            // Scanning upward from the offset just filled is enough, because every offset below it
            // was already occupied.
            if (_freeSlotCount > 0)
            {
                var newNextSlotIndex = 0;
                for (int i = _nextSlotIndex + 1; i < _internalArray.Length; i++)
                {
                    if (_internalArray[i] == null)
                    {
                        newNextSlotIndex = i;
                        break;
                    }
                }

                _nextSlotIndex = newNextSlotIndex; // We should place new item to the closest free slot
            }
            else
            {
                // int.MaxValue marks a full section; the Math.Min in ResetSlot replaces it with
                // the freed offset.
                _nextSlotIndex = int.MaxValue;
            }
        }
    
        /// <summary>
        /// Размещает объекты в безопасных слотах максимально возможным количеством объектов.
        /// Обновлят значения обоих индексов и индикаторов в списках смещений за одну операцию.
        /// </summary>
        /// <param name="items">Размещаемые объекты.</param>
        /// <param name="actualCount"></param>
        /// <returns>Индикатор размещения всех переданных объектов.</returns>
        public bool SetMultipleSlots(IList<TItem> items, out int actualCount)
        {
            ThrowIfDisposed();
            // Places as many items as fit, in list order, and reports the count so the caller can
            // place the rest elsewhere. With 3 free slots and 5 items, 3 are placed, actualCount
            // is 3 and the result is false.
            actualCount = Math.Min(FreeCount, items.Count);

            for (int i = 0; i < actualCount; i++)
            {
                SetSlot(items[i]);
            }

            return actualCount == items.Count;
        }

        /// <summary>
        /// Сбрасывает данные из указанного слота секции.
        /// Обновлят значения обоих индексов и индикаторов в списках смещений за одну операцию.
        /// </summary>
        /// <param name="item"></param>
        public void ResetSlot(IMonSlotIndexHolder item)
        {
            ThrowIfDisposed();

            if (IsEmpty)
            {
                throw new InvalidOperationException("There is no data");
            }

            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }

            if (item.SlotNumber == UNDEFINED_SLOT_NUMBER)
            {
                throw new ArgumentException("The item slot number is undefined");
            }

            // Rejects items owned by another section: with size 10 and Index 2, slot 37 divides to
            // 3 and fails.
            if (item.SlotNumber / _sectionSize != Index)
            {
                throw new ArgumentException("The section index does not match");
            }

            // The C# remainder keeps the sign, so a negative slot number such as -5 yields -5 here
            // and is rejected below.
            int slotIndex = item.SlotNumber % _sectionSize;
            if (slotIndex < 0 || slotIndex >= _internalArray.Length)
            {
                throw new ArgumentException("Slot index out of range");
            }

            if (_internalArray[slotIndex] == null)
            {
                throw new ArgumentException("Bad slot index. Slot data is null");
            }

            _internalArray[slotIndex] = default(TItem);
            // Clearing the item's slot number lets SetSlot accept it again.
            item.SlotNumber = UNDEFINED_SLOT_NUMBER;
            _freeSlotCount++;
            _hasChanges = true;
            // Keeps _nextSlotIndex at the lowest free offset: freeing offset 2 while it is 7 or
            // int.MaxValue makes it 2.
            _nextSlotIndex = Math.Min(slotIndex, _nextSlotIndex);
        }

        /// <summary>
        /// Устанавливает данные в указанного слота секции.
        /// </summary>
        /// <param name="item"></param>
        /// <param name="restore"></param>
        public void UpdateSlot(TItem item, bool restore)
        {
            ThrowIfDisposed();

            // Without restore, the call replaces an existing occupant and the section must hold
            // data. With restore, it fills an empty slot and leaves _freeSlotCount and
            // _nextSlotIndex stale until RefreshInternalFields runs.
            if (!restore && IsEmpty)
            {
                throw new InvalidOperationException("There is no data");
            }

            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }

            if (item.SlotNumber == UNDEFINED_SLOT_NUMBER)
            {
                throw new ArgumentException("The item slot number is undefined");
            }

            if (item.SlotNumber / _sectionSize != Index)
            {
                throw new ArgumentException("The section index does not match");
            }

            int slotIndex = item.SlotNumber % _sectionSize;
            if (slotIndex < 0 || slotIndex >= _internalArray.Length)
            {
                throw new ArgumentException("Slot index out of range");
            }

            if (!restore && _internalArray[slotIndex] == null)
            {
                throw new ArgumentException("Bad slot index. Slot data is null");
            }

            if (restore && _internalArray[slotIndex] != null)
            {
                throw new ArgumentException("Bad slot index. Slot data is not null during restore");
            }

            _internalArray[slotIndex] = item;
            _hasChanges = true;
        }

        public void ChangedIndex(int index)
        {
            ThrowIfDisposed();
            // Offsets are kept and only the section part changes: slot 24 in a size-10 section
            // moved to index 0 becomes 4.
            if (index != Index)
            {
                foreach (TItem item in _internalArray)
                {
                    if (item != null)
                    {
                        TItem slotItem = item;
                        int offset = slotItem.SlotNumber % _sectionSize;
                        slotItem.SlotNumber = index * _sectionSize + offset;
                    }
                }

                Index = index;
            }
        }

        /// <summary>
        /// Возвращает список слотов секции.
        /// </summary>
        /// <returns></returns>
        [ItemCanBeNull]
        public IReadOnlyList<TItem> GetSlots()
        {
            ThrowIfDisposed();
            // The wrapper reads the live array, so it shows later placements and shows nulls for
            // free slots.
            return new ReadOnlyCollection<TItem>(_internalArray);
        }

        /// <summary>
        /// Сбросвает индикатор изменения состояния секции.
        /// </summary>
        public void AsUnchanged()
        {
            ThrowIfDisposed();
            _hasChanges = false;
        }

        /// <summary>
        /// Обновляет (восстанавливает) внутренние индексы системы. 
        /// </summary>
        public void RefreshInternalFields()
        {
            // Rebuilds both counters from the array contents: size 4 with entries at offsets 0 and
            // 2 gives 2 free slots and next index 1.
            _freeSlotCount = _sectionSize;
            _nextSlotIndex = int.MaxValue;

            for (var i = 0; i < _internalArray.Length; i++)
            {
                if (_internalArray[i] == null)
                {
                    if (_nextSlotIndex == int.MaxValue)
                    {
                        _nextSlotIndex = i;
                    }
                }
                else
                {
                    _freeSlotCount--;
                }
            }
        }

        /// <summary>
        /// Возвращает номер секции.
        /// </summary>
        [SuppressMessage("ReSharper", "AutoPropertyCanBeMadeGetOnly.Global")]
        public int Index { get; private set; }

        /// <summary>
        /// Возвращает индикатор наличия места в в секции.
        /// </summary>
        [SuppressMessage("ReSharper", "FrameworkMemberNotRecommended")]
        public bool CanBeUsed
        {
            get
            {
                ThrowIfDisposed();
                // False once every slot is filled, and SetSlot then refuses to place items.
                return _freeSlotCount != 0;
            }
        }

        /// <summary>
        /// Возвращает индикатор наличия объектов в секции
        /// </summary>
        [SuppressMessage("ReSharper", "FrameworkMemberNotRecommended")]
        public bool IsEmpty
        {
            get
            {
                ThrowIfDisposed();
                return _freeSlotCount == _sectionSize;
            }
        }

        /// <summary>
        /// Возвращает количество объектов в секции.
        /// </summary>
        public int Count
        {
            get
            {
                ThrowIfDisposed();
                return _sectionSize - _freeSlotCount;
            }
        }

        /// <summary>
        /// Возвращает количество свободных слотов.
        /// </summary>
        public int FreeCount
        {
            get
            {
                ThrowIfDisposed();
                return _freeSlotCount;
            }
        }

        /// <summary>
        /// Возвращает следующий (по возможности) индекс слота.
        /// </summary>
        public int NextSlotIndex
        {
            get
            {
                ThrowIfDisposed();
                return _nextSlotIndex;
            }
        }

        /// <summary>
        /// Возвращает индикатор изменения состояния секции.
        /// </summary>
        [SuppressMessage("ReSharper", "FrameworkMemberNotRecommended")]
        public bool HasChanges
        {
            get
            {
                ThrowIfDisposed();
                return _hasChanges;
            }
        }
    }
}
