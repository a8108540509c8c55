/*
 * Response carrying read results, stored as given, null included.
 */
namespace Briretec.Mos.Core.Interaction
{
	public sealed class MonReadValueResponse : MonActionResponse
	{
		public MonReadValueResponse(MonReadValueResult[] values)
		{
			Values = values;
		}

		public MonReadValueResult[] Values { get; }
	}
}
