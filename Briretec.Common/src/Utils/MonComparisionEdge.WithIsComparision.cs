using System;
using System.Collections.Generic;

namespace Briretec.Common.Utils
{
    public partial class MonComparisionEdge
    {
        private readonly partial struct MonComparisionEdgeState<T>
        {
            /// <summary>
            /// Compares the extracted values when both objects are a <typeparamref name="TObject"/>.
            /// </summary>
            public IMonComparisionEdgeState<T> WithIsComparision<TObject, TValue>(Func<TObject, TValue> extractor, Func<TObject, bool> ignoreWhen) where TValue : IComparable<TValue>
            {
                if (_owner.Result == 0 && _first is TObject first && _second is TObject second && (ignoreWhen == null || !ignoreWhen(first)))
                {
                    _owner.SetResult(Comparer<TValue>.Default.Compare(extractor(first), extractor(second)));
                }

                return new MonComparisionEdgeState<T>(_owner, _first, _second);
            }
        }
    }
}
