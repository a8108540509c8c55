/*
 * Read-only script map from string keys to MonJsDataTrigger objects, over a ConcurrentDictionary
 * created for each instance.
 */
using System.Collections.Concurrent;

namespace Briretec.Mos.Core.Scripts.Runtime.Js
{
	public sealed class MonJsDataDictionary : MonJsConcurrentDictionary<string, MonJsDataTrigger>
	{
		public MonJsDataDictionary()
			: base(new ConcurrentDictionary<string, MonJsDataTrigger>())
		{
		}

		protected override bool JsReadOnly => true;
	}
}
