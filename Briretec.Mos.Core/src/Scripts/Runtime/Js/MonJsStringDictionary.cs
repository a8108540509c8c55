/*
 * Writable script map from string to string over a Dictionary created for each instance, so Set,
 * Delete and Clear are all allowed.
 */
namespace Briretec.Mos.Core.Scripts.Runtime.Js
{
	public class MonJsStringDictionary : MonJsStandardDictionary<System.Collections.Generic.Dictionary<string, string>, string, string>
	{
		public MonJsStringDictionary() 
			: base(new System.Collections.Generic.Dictionary<string, string>())
		{
		}

		protected override bool JsReadOnly => false;
	}
}
