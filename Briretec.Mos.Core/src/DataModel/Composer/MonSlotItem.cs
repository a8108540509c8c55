/*
 * Pairs a subject with its serialized form so the pair can occupy a buffer slot. The slot number
 * is not stored here: it is read from and written to the subject, so when a buffer places or
 * resets the item, the subject's own slot number changes.
 */
using System;
using Briretec.Mos.Core.DataModel.Buffer;

namespace Briretec.Mos.Core.DataModel.Composer
{
    /// <summary>
    /// Объект - подлежащий размещению в слоте
    /// </summary>
    /// <typeparam name="TSubject"></typeparam>
    /// <typeparam name="TSerialized"></typeparam>
    public class MonSlotItem<TSubject, TSerialized> : IMonSlotIndexHolder
        where TSubject : IMonSlotIndexHolder
    {
        public MonSlotItem(TSubject subject, TSerialized serialized)
        {
            if (subject == null)
            {
                throw new ArgumentNullException(nameof(subject));
            }

            Subject = subject;
            if (serialized == null)
            {
                throw new ArgumentNullException(nameof(serialized));
            }

            Serialized = serialized;
        }

        public TSubject Subject { get; }

        public TSerialized Serialized { get; }

        public int SlotNumber
        {
            get => Subject.SlotNumber;
            set
            {
                TSubject subject = Subject;
                subject.SlotNumber = value;
            }
        }
    }
}
