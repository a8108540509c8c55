/*
 * Memberless long-action request; it only inherits RunInBackground, which defaults to true.
 */
namespace Briretec.Mos.Core.Interaction
{
	public sealed class MonDownloadConfigRequest : MonLongActionRequest
	{
	}
}
