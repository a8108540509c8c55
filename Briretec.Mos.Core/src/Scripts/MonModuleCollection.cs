/*
 * Keeps the script manager's modules in an ordered container keyed by text id, filled from the
 * given items as a simple collection.
 */
using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Core.Scripts {
	public sealed class MonModuleCollection : MonOrderedObjectContainer<MonTextId, MonModule, MonScriptManager> {
		public MonModuleCollection(MonScriptManager owner, System.Collections.Generic.IEnumerable<MonModule> items) : base(owner, items, MonInternalCollectionKind.SimpleCollection) { }
	}
}
