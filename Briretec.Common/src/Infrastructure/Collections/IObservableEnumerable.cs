using System.Collections.Generic;
using System.Collections.Specialized;

namespace Briretec.Common.Infrastructure.Collections
{
	/// <summary>
	///     A sequence that tells its listeners when it changes.
	/// </summary>
	public interface IObservableEnumerable<out T> : IEnumerable<T>, INotifyCollectionChanged
	{
	}
}
