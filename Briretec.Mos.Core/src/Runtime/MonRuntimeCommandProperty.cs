/*
 * Command-kind runtime property with a non-blocking guard: Lock atomically changes _locked from 0
 * to 1 and returns true only to the caller that made that change, while Unlock resets it to 0
 * whoever calls.
 */
using System.Threading;

namespace Briretec.Mos.Core.Runtime
{
    public abstract class MonRuntimeCommandProperty : MonRuntimeObjectProperty
    {
        private int _locked;

        protected MonRuntimeCommandProperty(IMonRuntimeObject owner) : base(owner)
        {
        }

        public abstract string DisplayName { get; }
        public abstract bool Exclusive { get; }

        public override MonRuntimePropertyType PropertyType => MonRuntimePropertyType.Command;

        public bool Lock()
        {
            return Interlocked.CompareExchange(ref _locked, 1, 0) == 0;
        }

        public void Unlock()
        {
            Interlocked.Exchange(ref _locked, 0);
        }
    }
}
