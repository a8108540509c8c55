/*
 * Request listing weak paths whose values are to be read; the array is stored unchecked, null
 * included.
 */
using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Core.Interaction
{
	public sealed class MonReadValueRequest : MonActionRequest
	{
		public MonReadValueRequest(MonWeakPath[] paths)
		{
			Paths = paths;
		}

		public MonWeakPath[] Paths { get; private set; }
	}
}
