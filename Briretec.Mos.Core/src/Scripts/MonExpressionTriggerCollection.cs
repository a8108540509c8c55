/*
 * Ordered container of the triggers attached to an expression. It uses a simple internal
 * collection rather than a hashed one.
 */
using System.Collections.Generic;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;

// ReSharper disable once CheckNamespace

namespace Briretec.Mos.Core.Scripts
{
	public sealed class MonExpressionTriggerCollection : MonOrderedObjectContainer<MonTextId, IMonExpressionTrigger, MonExpression>
	{
		public MonExpressionTriggerCollection(MonExpression owner, IEnumerable<IMonExpressionTrigger> items)
			: base(owner, items, MonInternalCollectionKind.SimpleCollection)
		{
		}
	}
}
