using System;

namespace Briretec.Common.Utils
{
    /// <summary>
    /// One link of a comparison chain started by <see cref="MonComparisionEdge.Load{T}"/>.
    /// </summary>
    public interface IMonComparisionEdgeState<T>
    {
        IMonComparisionEdgeState<T> WithComparision(Func<T, T, int> compare);

        IMonComparisionEdgeState<T> WithComparision<TValue>(Func<T, TValue> extractor) where TValue : IComparable<TValue>;

        IMonComparisionEdgeState<T> WithComparision<TValue>(Func<T, TValue> extractor, Func<T, bool> ignoreWhen) where TValue : IComparable<TValue>;

        IMonComparisionEdgeState<T> WithIsComparision<TObject, TValue>(Func<TObject, TValue> extractor) where TValue : IComparable<TValue>;

        int Result { get; }
    }
}
