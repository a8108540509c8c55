/*
 * Spreads items over a growing list of fixed-size sections and gives each item a global slot
 * number: section index times section size plus offset. SetSlots picks a section by its free count
 * and splits a batch across sections when no single section can hold it. ResetSlots and
 * UpdateSlots find the owning section by dividing the slot number by the section size. Build fills
 * a new buffer and marks it fully changed, while Restore rebuilds one from items that already
 * carry slot numbers and marks it unchanged. State combines a buffer-wide flag, set by Build and
 * by FreeSpace, with each section's change flag, and AsUnchanged clears both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Briretec.Common.Infrastructure.Errors;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.DataModel.Buffer
{
    /// <summary>
    /// Разделенный буфер объектов.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class MonDataBuffer<T> : IDisposable
        where T : IMonSlotIndexHolder
    {
        /// <summary>
        /// Set by Dispose; members that call ThrowIfDisposed throw ObjectDisposedException after
        /// that.
        /// </summary>
        private bool _disposed;
        /// <summary>
        /// When true, State reports FullChanges whatever the section flags say; it is set by Build
        /// and by the FreeSpace handlers, and only AsUnchanged clears it.
        /// </summary>
        private bool _fullChanges;
        /// <summary>
        /// Slots per section, and also the divisor that maps a slot number to its section: with
        /// size 10, slot 23 is in section 2 at offset 3.
        /// </summary>
        private readonly int _sectionSize;

        /// <summary>
        /// A section's position in this list is its Index. During a restore the list may briefly
        /// hold null placeholders, and FreeSpace replaces the whole list.
        /// </summary>
        private List<MonDataSection<T>> _sections;

        /// <summary>
        /// Конструктор буфера данных.
        /// </summary>
        /// <param name="sectionSize"></param>
        private MonDataBuffer(int sectionSize)
        {
            _sectionSize = sectionSize;
            _sections = new List<MonDataSection<T>>();
        }

        public void Dispose()
        {
            foreach (MonDataSection<T> section in _sections)
            {
                section.Dispose();
            }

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
        /// Размещает объекты в слотах буфера.
        /// </summary>
        /// <param name="items"></param>
        public void SetSlots(IList<T> items)
        {
            ThrowIfDisposed();

            if (items != null && items.Count > 0)
            {
                // This is a one-pass best-fit search. An exact free-count match wins at once;
                // otherwise the usable section with the smallest surplus over the batch size is
                // chosen. maxFree and minIndex track the section with the most free slots, for use
                // when none fits. For example, free counts 3, 5 and 8 with 4 items choose the
                // section with 5 free (surplus 1).
                int minDif = int.MaxValue;
                int maxFree = -1;
                int minIndex = -1;
                MonDataSection<T> targetSection = null;

                for (int i = 0; i < _sections.Count; i++)
                {
                    MonDataSection<T> section = _sections[i];
                    if (section.CanBeUsed)
                    {
                        if (items.Count == section.FreeCount)
                        {
                            targetSection = section;
                            break;
                        }

                        if (items.Count < section.FreeCount)
                        {
                            if (section.FreeCount - items.Count < minDif)
                            {
                                minDif = section.FreeCount - items.Count;
                                targetSection = section;
                            }
                        }

                        // The strict comparison keeps the first of several equally free sections.
                        if (maxFree < section.FreeCount)
                        {
                            maxFree = section.FreeCount;
                            minIndex = i;
                        }
                    }
                }

                if (targetSection != null)
                {
                    // The chosen section has at least items.Count free slots, so placing fewer
                    // than all of them means the counts are inconsistent.
                    if (!targetSection.SetMultipleSlots(items, out int actualProcessed))
                    {
                        throw new SomethingWentWrongException("Something strange... slots must be available");
                    }
                }
                else
                {
                    // No section fits the whole batch, so the section with the most free slots is
                    // filled; when no section has room, a new one is appended with its Index equal
                    // to its list position.
                    if (minIndex != -1)
                    {
                        targetSection = _sections[minIndex];
                    }
                    else
                    {
                        targetSection = new MonDataSection<T>(_sections.Count, _sectionSize);
                        _sections.Add(targetSection);
                    }

                    if (targetSection == null)
                    {
                        throw new SomethingWentWrongException("DataSection can't be null");
                    }

                    // Items beyond those placed go into a recursive call. With free counts 3, 5
                    // and 8 and 10 items, 8 go to the third section, then the remaining 2 best-fit
                    // into the section with 3 free (surplus 1). A batch larger than the section
                    // size spans several new sections this way.
                    if (!targetSection.SetMultipleSlots(items, out int actualProcessed))
                    {
                        T[] remaind = new T[items.Count - actualProcessed];
                        items.CopyToEx(actualProcessed, remaind, 0);
                        SetSlots(remaind);
                    }
                }
            }
        }

        private int GetEmptySectionCount()
        {
            ThrowIfDisposed();
            if (_sections.Count > 0)
            {
                return _sections.Count(s => s.IsEmpty);
            }

            return 0;
        }

        /// <summary>
        /// Сбрасывает данные из указанных слотов буфера.
        /// </summary>
        /// <param name="items"></param>
        public void ResetSlots(IEnumerable<IMonSlotIndexHolder> items)
        {
            ThrowIfDisposed();
            if (items != null && items.Any())
            {
                foreach (IMonSlotIndexHolder item in items)
                {
                    // The owning section is the slot number divided by the section size. A slot
                    // number past the last section makes the list indexer throw
                    // ArgumentOutOfRangeException. The undefined slot number -1 maps to section 0,
                    // whose ResetSlot then rejects it with an exception.
                    MonDataSection<T> section = _sections[item.SlotNumber / _sectionSize];
                    if (section == null)
                    {
                        throw new SomethingWentWrongException("DataSection can't be null");
                    }

                    section.ResetSlot(item);
                }
            }
        }

        /// <summary>
        /// Размещает объекты в указанных индексами слотах.
        /// </summary>
        /// <param name="items"></param>
        private void UpdateSlots(IList<T> items, bool restore)
        {
            // Places each item at the slot its SlotNumber names. Without restore, the section must
            // already exist and the slot must be occupied, so the item replaces the previous
            // occupant. With restore, the list grows with null placeholders, sections are created
            // on demand, and the target slot must be empty.
            foreach (T item in items)
            {
                int sectionNumber = item.SlotNumber / _sectionSize;

                if (sectionNumber >= _sections.Count)
                {
                    if (!restore)
                    {
                        throw new ArgumentException("Section with index " + sectionNumber + " not found");
                    }

                    // With 2 sections and an item in section 4, addCnt is 3, which adds indices 2,
                    // 3 and 4 as null placeholders.
                    int addCnt = sectionNumber - _sections.Count + 1;
                    _sections.AddRange(Enumerable.Repeat<MonDataSection<T>>(null, addCnt));
                }

                if (_sections[sectionNumber] == null)
                {
                    if (!restore)
                    {
                        throw new ArgumentException("Section with index " + sectionNumber + " is null");
                    }

                    _sections[sectionNumber] = new MonDataSection<T>(sectionNumber, _sectionSize);
                }

                _sections[sectionNumber].UpdateSlot(item, restore);
            }

            // Restore writes slots without updating the section counters. Afterwards, gaps that no
            // item reached become empty sections, and populated sections recompute their free
            // count and next slot. With size 10 and slots 5 and 31, sections 1 and 2 are created
            // empty here.
            if (restore)
            {
                for (int i = 0; i < _sections.Count; i++)
                {
                    if (_sections[i] == null)
                    {
                        _sections[i] = new MonDataSection<T>(i, _sectionSize);
                    }
                    else
                    {
                        _sections[i].RefreshInternalFields();
                    }
                }
            }
        }

        /// <summary>
        /// Public entry point for replacing occupied slots; it never grows the buffer.
        /// </summary>
        public void UpdateSlots(IList<T> items)
        {
            UpdateSlots(items, false);
        }

        public IReadOnlyList<MonDataSection<T>> GetSections()
        {
            ThrowIfDisposed();
            // The wrapper reflects later changes to the current list, but not its replacement by
            // FreeSpace.
            return _sections.AsReadOnly();
        }

        /// <summary>
        /// Создание либо восстановление массива буфера данных.
        /// </summary>
        /// <param name="size"></param>
        /// <param name="finalAction"></param>
        /// <param name="lists"></param>
        /// <returns></returns>
        private static MonDataBuffer<T> BuildOrRestore(
            int size,
            Action<MonDataBuffer<T>, IList<T>> finalAction,
            [CanBeNull] params IList<T>[] lists)
        {
            // Sizes from 1 up to int.MaxValue - 1 are accepted.
            if (size < 1 || size == int.MaxValue)
            {
                throw new ArgumentOutOfRangeException(nameof(size));
            }

            var buffer = new MonDataBuffer<T>(size);

            if (lists != null)
            {
                // Each list is handed to finalAction in array order; a null lists array yields a
                // buffer with no sections.
                foreach (IList<T> list in lists)
                {
                    finalAction.Invoke(buffer, list);
                }
            }

            return buffer;
        }

        /// <summary>
        /// Создание массива буфера данных.
        /// </summary>
        /// <param name="size"></param>
        /// <param name="lists"></param>
        /// <returns></returns>
        public static MonDataBuffer<T> Build(int size, [CanBeNull] params IList<T>[] lists)
        {
            // Each list is best-fit placed on its own, so separate lists may land in different
            // sections.
            MonDataBuffer<T> buffer = BuildOrRestore(size, (buf, items) => buf.SetSlots(items), lists);

            //After instantiate and filling buffer all create object are changed
            buffer._fullChanges = true;

            return buffer;
        }
    
        /// <summary>
        /// Восстановление массива буфера данных.
        /// </summary>
        /// <param name="size"></param>
        /// <param name="lists"></param>
        /// <returns></returns>
        public static MonDataBuffer<T> Restore(int size, [CanBeNull] params IList<T>[] lists)
        {
            // Items keep the slot numbers they already carry instead of receiving new ones.
            MonDataBuffer<T> buffer = BuildOrRestore(size, (buf, items) => buf.UpdateSlots(items, true), lists);

            //After buffer restore all create objects are unchanged
            buffer.AsUnchanged();

            return buffer;
        }

        /// <summary>
        /// Callback for the FreeSpace extension when a section moves to newIndex. It renumbers the
        /// section's items to the new position and forces FullChanges, because those slot numbers
        /// changed.
        /// </summary>
        private void FreeSpaceMoveHandler(MonDataSection<T> section, int oldIndex, int newIndex)
        {
            ThrowIfDisposed();
            section.ChangedIndex(newIndex);
            _fullChanges = true; //We should to re-create all data, because sections was changed
        }

        /// <summary>
        /// Callback for a section the extension discards. It disposes the section, so later calls
        /// on it throw ObjectDisposedException, and forces FullChanges.
        /// </summary>
        private void FreeSpaceDiscardHandler(MonDataSection<T> section, int oldIndex)
        {
            ThrowIfDisposed();
            section.Dispose();
            _fullChanges = true; //We should to re-create all data, because sections was changed
        }

        /// <summary>
        /// Сдвигает целые пустые секции в конец до конца массива с переиндексацией, отдавая ему сохраненные ресурсы. 
        /// </summary>
        public void FreeSpace()
        {
            ThrowIfDisposed();
            // Sections are selected by IsEmpty, and the list the extension returns replaces
            // _sections.
            _sections = _sections.FreeSpace(s => s.IsEmpty, FreeSpaceMoveHandler, FreeSpaceDiscardHandler);
        }

        /// <summary>
        /// Clears every section's change flag and the buffer-wide one, so State returns Unchanged
        /// until the next modification.
        /// </summary>
        public void AsUnchanged()
        {
            ThrowIfDisposed();
            _sections.ForEach(s => s.AsUnchanged());
            _fullChanges = false;
        }

        /// <summary>
        /// Возвращает индикатор изменения содержимого.
        /// </summary>
        public MonDataBufferState State
        {
            get
            {
                ThrowIfDisposed();
                return _fullChanges
                    ? MonDataBufferState.FullChanges
                    : InternalHasChanges();
            }
        }

        private MonDataBufferState InternalHasChanges()
        {
            // Three sections with one changed give PartialChanges, and all three changed give
            // FullChanges; an empty section list counts as Unchanged.
            int changedCnt = _sections.Count(x => x.HasChanges);

            if (changedCnt == 0)
            {
                return MonDataBufferState.Unchanged;
            }

            if (changedCnt == _sections.Count)
            {
                return MonDataBufferState.FullChanges;
            }

            return MonDataBufferState.PartialChanges;
        }

        /// <summary>
        /// Возвращает количество пустых секций.
        /// </summary>
        public int DeadSectionCount
        {
            get
            {
                ThrowIfDisposed();
                return GetEmptySectionCount();
            }
        }

        /// <summary>
        /// Возвращает индикатор наличия элементов в буфере данных.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                ThrowIfDisposed();
                // True both when the buffer has no sections and when every section is empty.
                return _sections.Count == DeadSectionCount;
            }
        }
    }
}
