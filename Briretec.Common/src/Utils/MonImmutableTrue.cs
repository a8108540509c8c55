/*
 * Implements a flag that starts false and can only be turned on; because the field is volatile, a
 * value set on one thread is seen by reads on other threads.
 */
using System;

namespace Briretec.Common.Utils
{
    /// <summary>
    /// Standarts thread immutable true
    /// </summary>
    public sealed class MonImmutableTrue
    {
        private volatile bool _value;

        public void TurnOn()
        {
            _value = true;
        }

        public void TurnOnIf(Func<bool> condition)
        {
            if (condition())
            {
                _value = true;
            }
        }

        public bool Value => _value;
    }
}
