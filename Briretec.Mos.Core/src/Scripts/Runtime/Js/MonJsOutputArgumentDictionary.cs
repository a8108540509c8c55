/*
 * Read-only map from string keys to MonJsOutputArgument; all of its behavior comes from its bases.
 */
namespace Briretec.Mos.Core.Scripts.Runtime.Js
{
	public class MonJsOutputArgumentDictionary : MonJsArgumentDictionary<MonJsOutputArgument>
	{
		public MonJsOutputArgumentDictionary()
		{
		}
	}
}
