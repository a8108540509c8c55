/*
 * Ordered container, keyed by stamp ID, of the module links an expression holds. It uses a simple
 * internal collection and is built only within this assembly.
 */
using System.Collections.Generic;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;

// ReSharper disable once CheckNamespace

namespace Briretec.Mos.Core.Scripts
{
	public sealed class MonLinkedModuleCollection : MonOrderedObjectContainer<MonStampId, MonLinkedModule, MonExpression>
	{
		internal MonLinkedModuleCollection(MonExpression owner, IEnumerable<MonLinkedModule> items)
			: base(owner, items, MonInternalCollectionKind.SimpleCollection)
		{
		}
	}
}
