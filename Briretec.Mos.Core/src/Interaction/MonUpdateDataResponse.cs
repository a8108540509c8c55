/*
 * Update outcome with a result, a total count, bad indices and messages. All values are stored as
 * given, with no check that the arrays match each other or Total.
 */
namespace Briretec.Mos.Core.Interaction
{
	public class MonUpdateDataResponse : MonActionResponse
	{
		public MonUpdateDataResponse(MonUpdateDataResult result, int total, int[] badIndices, string[] messages)
		{
			Result = result;
			BadIndices = badIndices;
			Messages = messages;
			Total = total;
		}

		public MonUpdateDataResult Result { get; private set; }
		public int[] BadIndices { get; private set; }
		public string[] Messages { get; private set; }
		public int Total { get; private set; }
	}
}
