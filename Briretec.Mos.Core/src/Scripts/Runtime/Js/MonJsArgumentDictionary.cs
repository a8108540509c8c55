/*
 * Read-only, script-facing map from string keys to argument objects, over a private Dictionary
 * created for each instance.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Tags.Runtime;

namespace Briretec.Mos.Core.Scripts.Runtime.Js
{
	public abstract class MonJsArgumentDictionary<TMethodArgument> : MonJsStandardDictionary<Dictionary<string, TMethodArgument>, string, TMethodArgument>
	{
		protected MonJsArgumentDictionary()
			: base(new Dictionary<string, TMethodArgument>())
		{
		}

		/// <summary>
		/// Because this is true, Set, Delete, Clear and the indexer setter all throw
		/// NotSupportedException.
		/// </summary>
		protected override bool JsReadOnly => true;
	}
}
