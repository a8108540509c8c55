using System;
using System.Collections.Generic;
using Briretec.Common.Utils;

namespace Briretec.Mos.Core.Utils
{
    /// <summary>
    /// Orders objects through a comparison edge: objects of different types are ordered by
    /// MonComparisionEdge.DefaultComparision, objects of one type by the criteria that CompareImpl
    /// and then CompareImpl2 add; the first criterion that differs decides.
    /// </summary>
    public abstract class MonEdgeComparer<T> : IComparer<T>
    {
        /// <summary>
        /// Adds the main criteria of the type.
        /// </summary>
        protected abstract void CompareImpl(IMonComparisionEdgeState<T> state);

        /// <summary>
        /// Adds the criteria that break ties left by CompareImpl; none by default.
        /// </summary>
        protected virtual void CompareImpl2(IMonComparisionEdgeState<T> state)
        {
        }

        /// <summary>
        /// Null sorts before every object, and two nulls are equal.
        /// </summary>
        public int Compare(T x, T y)
        {
            if (x == null) return y == null ? 0 : -1;
            if (y == null) return 1;

            var edge = new MonComparisionEdge();
            Compare(edge.Load<T>(x, y));

            return edge.Result;
        }

        /// <summary>
        /// Adds the criteria of this comparer to an edge already loaded with two objects of a type
        /// derived from T; the result is read from the edge.
        /// </summary>
        public void Compare<TItem>(IMonComparisionEdgeState<TItem> state) where TItem : T
        {
            if (state == null) throw new ArgumentNullException(nameof(state));

            var typedState = state as IMonComparisionEdgeState<T> ?? new MonEdgeState<TItem>(state);

            CompareImpl(typedState);
            CompareImpl2(typedState);
        }

        /// <summary>
        /// Presents an edge state of a derived type as a state of T.
        /// </summary>
        private sealed class MonEdgeState<TItem> : IMonComparisionEdgeState<T> where TItem : T
        {
            private readonly IMonComparisionEdgeState<TItem> _inner;

            public MonEdgeState(IMonComparisionEdgeState<TItem> inner)
            {
                _inner = inner;
            }

            public IMonComparisionEdgeState<T> WithComparision(Func<T, T, int> compare)
            {
                _inner.WithComparision((a, b) => compare(a, b));
                return this;
            }

            public IMonComparisionEdgeState<T> WithComparision<TValue>(Func<T, TValue> extractor) where TValue : IComparable<TValue>
            {
                _inner.WithComparision(x => extractor(x));
                return this;
            }

            public IMonComparisionEdgeState<T> WithComparision<TValue>(Func<T, TValue> extractor, Func<T, bool> ignoreWhen) where TValue : IComparable<TValue>
            {
                _inner.WithComparision(x => extractor(x), ignoreWhen == null ? null : new Func<TItem, bool>(x => ignoreWhen(x)));
                return this;
            }

            public IMonComparisionEdgeState<T> WithIsComparision<TObject, TValue>(Func<TObject, TValue> extractor) where TValue : IComparable<TValue>
            {
                _inner.WithIsComparision(extractor);
                return this;
            }

            public int Result => _inner.Result;
        }
    }
}
