/*
 * Builds a short-circuiting chain of comparisons between two objects. Load first orders them by
 * runtime type, then returns a state struct whose With methods add comparisons that run only while
 * every earlier step has produced 0. The result lives in the owning MonComparisionEdge, and each
 * state struct holds just the two values and that owner. So every step in a chain writes to the
 * same field, and the first nonzero value sticks.
 */
using System;
using System.Collections.Generic;

namespace Briretec.Common.Utils
{
    public partial class MonComparisionEdge
    {
        private int _result;

        private void SetResult(int result)
        {
            // Only the first nonzero result is kept, so a later step can never overturn an earlier
            // decision.
            if(_result == 0)
            {
                _result = result;
            }
        }
        
        public IMonComparisionEdgeState<T> Load<T>(T first, object second)
        {
            if (first == null) throw new ArgumentNullException(nameof(first));
            if (second == null) throw new ArgumentNullException(nameof(second));

            // With a result already set, later steps are skipped, so default is stored instead of
            // casting the second value.
            if (_result != 0) return new MonComparisionEdgeState<T>(this, first, default);

            _result = DefaultComparision(first, second);
            // The cast happens only when the runtime types matched; for differing types the With
            // steps never call their delegates, so the default second value is never read.
            return _result == 0 ? new MonComparisionEdgeState<T>(this, first, (T)second) : new MonComparisionEdgeState<T>(this, first, default);
        }

        public static int DefaultComparision(object a, object b)
        {
            if (a is null) throw new ArgumentNullException(nameof(a));
            if (b is null) throw new ArgumentNullException(nameof(b));

            var typeA = a.GetType();
            var typeB = b.GetType();

            // ReSharper disable once InvertIf
            if (typeA != typeB)
            {
                // Prioritize custom comparision
                if (a is IMonEdgeComparable oa && b is IMonEdgeComparable ob)
                {
                    // Order is used only when both sides implement IMonEdgeComparable; a tie falls
                    // through to the type-name comparison.
                    int order = oa.Order.CompareTo(ob.Order);
                    if (order != 0) return order;
                }

                // Use alphabetically pre-ordering for types and make sure that we are deterministic
                int result1 = StringComparer.Ordinal.Compare(typeA.Name, typeB.Name);
                // Ordinal Name comparison decides first, so types named Alpha and Beta give a
                // negative result; types sharing a Name in different namespaces are then ordered
                // by FullName.
                if (result1 != 0) return result1;

                // Finally ensure it's deterministic
                return StringComparer.Ordinal.Compare(typeA.FullName, typeB.FullName);
            }
            
            // Objects of the same runtime type count as equal here, leaving the decision to the
            // chained steps.
            return 0;
        }
        
        /// <summary>
        /// Comparision result. False equal(==0), true - non equal (>0 or <0)
        /// </summary>
        public int Result => _result;

        private readonly partial struct MonComparisionEdgeState<T> : IMonComparisionEdgeState<T>
        {
            private readonly T _first;
            private readonly T _second;
            private readonly MonComparisionEdge _owner;

            public MonComparisionEdgeState(MonComparisionEdge owner, T first, T second)
            {
                _owner = owner;
                _first = first;
                _second = second;
            }

            public IMonComparisionEdgeState<T> WithComparision(Func<T, T, int> compare)
            {
                if (compare is null) throw new ArgumentNullException(nameof(compare));

                if (_owner.Result == 0)
                {
                    int result = compare(_first, _second);
                    _owner.SetResult(result);
                }

                return new MonComparisionEdgeState<T>(_owner, _first, _second);
            }

            public IMonComparisionEdgeState<T> WithComparision<TValue>(Func<T, TValue> extractor)
                where TValue : IComparable<TValue>
            {
                return WithComparision<TValue>(extractor, null);
            }

            public IMonComparisionEdgeState<T> WithComparision<TValue>(Func<T, TValue> extractor, Func<T, bool> ignoreWhen) where TValue : IComparable<TValue>
            {
                // The ignore predicate is tested only on the first value, and
                // Comparer<TValue>.Default orders a null extracted value before any non-null one.
                if (_owner.Result == 0 && (ignoreWhen == null || !ignoreWhen(_first)))
                {
                    var valueFirst = extractor(_first);
                    var valueSecond = extractor(_second);

                    int result = Comparer<TValue>.Default.Compare(valueFirst, valueSecond);
                    _owner.SetResult(result);
                }

                return new MonComparisionEdgeState<T>(_owner, _first, _second);
            }
            
            public IMonComparisionEdgeState<T> WithIsComparision<TObject, TValue>(Func<TObject, TValue> extractor) where TValue : IComparable<TValue>
            {
                return WithIsComparision<TObject, TValue>(extractor, null);
            }

            public int Result => _owner.Result;
        }
    }
}
