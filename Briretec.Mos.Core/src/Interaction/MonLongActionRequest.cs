/*
 * Base for requests that may run in the background; RunInBackground defaults to true.
 */
namespace Briretec.Mos.Core.Interaction
{
	public abstract class MonLongActionRequest : MonActionRequest
	{
		public bool	RunInBackground { get; set; } = true;
	}
}
