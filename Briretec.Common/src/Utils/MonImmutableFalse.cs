/*
 * Implements a flag that starts true and can only be cleared, used to fold a chain of checks into
 * one result that stays false once any check fails. Cast binds two objects to a state, and each
 * ShouldFalseWhen call on that state compares them and turns the owner off when a check fails.
 * Every call returns a new state over the same pair, so calls can be chained, and checks that
 * follow a failure are skipped because they first test the owner's Value.
 */
using System;

namespace Briretec.Common.Utils
{
    /// <summary>
    /// Standarts thread immutable false
    /// </summary>
    public sealed class MonImmutableFalse
    {
        public void TurnOff()
        {
            _value = false;
        }

        /// <summary>
        /// The condition runs only while the flag is still true, so once it is off the delegate is
        /// never called.
        /// </summary>
        public void TurnOffIf(Func<bool> condition)
        {
            if (_value && condition())
            {
                _value = false;
            }
        }

        /// <summary>
        /// Objects whose runtime types differ clear the flag at once and give a state whose second
        /// value is default, e.g. Cast(1, (object)1L) compares Int32 with Int64 and fails. When the
        /// types match, the cast to T is always valid.
        /// </summary>
        public IMonImmutableFalseState<T> Cast<T>(T first, object second)
        {
            if (first is null)
                throw new ArgumentNullException(nameof(first));
            if (second is null)
                throw new ArgumentNullException(nameof(second));

            // this code is optimization of shouldFalse((x,y) => !Equals(x, y)
            if (first.GetType() == second.GetType())
            {
                return new MonImmutableFalseState<T>(this, first, (T) second);
            }

            _value = false;
            return new MonImmutableFalseState<T>(this, first, default);
        }

        public bool Value => _value;

        private bool _value = true;

        private readonly struct MonImmutableFalseState<T> : IMonImmutableFalseState<T>
        {
            #region ctor

            public MonImmutableFalseState(
                MonImmutableFalse owner,
                T first,
                T second)
            {
                _owner = owner;
                _first = first;
                _second = second;
            }

            #endregion

            #region IMonImmutableFalseState<T> Members

            public IMonImmutableFalseState<T> ShouldFalseWhen(Func<T, T, bool> condition)
            {
                if (condition == null)
                    throw new ArgumentNullException(nameof(condition));
                // The condition states what should hold; the flag is cleared when it returns
                // false, and only if the flag was still on.
                if (_owner.Value && !condition(_first, _second))
                {
                    _owner.TurnOff();
                }
                return new MonImmutableFalseState<T>(_owner, _first, _second);
            }

            public IMonImmutableFalseState<T> ShouldFalseWhen<TValue>(Func<T, TValue> extractor)
            {
                return ShouldFalseWhen(extractor, null);
            }

            /// <summary>
            /// Compares the two extracted values with object.Equals, so values that are both null
            /// count as equal; ignoreWhen looks only at the first object and skips the check when
            /// it returns true.
            /// </summary>
            public IMonImmutableFalseState<T> ShouldFalseWhen<TProperty>(Func<T, TProperty> extractor, Func<T, bool> ignoreWhen)
            {
                if (extractor == null)
                    throw new ArgumentNullException(nameof(extractor));

                if (_owner.Value)
                {
                    if (ignoreWhen == null || !ignoreWhen(_first))
                    {
                        var firstVal = extractor(_first);
                        var secondVal = extractor(_second);

                        if (!Equals(firstVal, secondVal))
                        {
                            _owner.TurnOff();
                        }
                    }
                }
                return new MonImmutableFalseState<T>(_owner, _first, _second);
            }
            #endregion

            #region private fields

            private readonly T _first;
            private readonly T _second;
            private readonly MonImmutableFalse _owner;

            #endregion
        }
    }
}
