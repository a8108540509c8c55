/*
 * Read-only map from string keys to MonJsInputArgument; all of its behavior comes from its bases.
 */
namespace Briretec.Mos.Core.Scripts.Runtime.Js
{
	public sealed class MonJsInputArgumentDictionary : MonJsArgumentDictionary<MonJsInputArgument>
	{
		public MonJsInputArgumentDictionary()
		{
		}
	}
}
