/*
 * Pairs a property's actual value with its UTC timestamp; both are set only by the constructor,
 * and the time is stored unchecked.
 */
using System;

namespace Briretec.Mos.Core.Runtime
{
    public sealed class MonRuntimePropertyValueChangedArgs : EventArgs
    {
        public MonRuntimePropertyValueChangedArgs(object actualValue, DateTime utcTime)
        {
            ActualValue = actualValue;
            UtcTime = utcTime;
        }

        public object ActualValue { get; private set; }

        public DateTime UtcTime { get; private set; }
    }
}
