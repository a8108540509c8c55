using System;

namespace Briretec.Common.Utils
{
    /// <summary>
    /// One link of an equality chain started by <see cref="MonImmutableFalse.Cast{T}"/>.
    /// </summary>
    public interface IMonImmutableFalseState<T>
    {
        IMonImmutableFalseState<T> ShouldFalseWhen(Func<T, T, bool> condition);

        IMonImmutableFalseState<T> ShouldFalseWhen<TValue>(Func<T, TValue> extractor);

        IMonImmutableFalseState<T> ShouldFalseWhen<TProperty>(Func<T, TProperty> extractor, Func<T, bool> ignoreWhen);
    }
}
