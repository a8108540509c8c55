/*
 * Memberless root type shared by every action response class.
 */
namespace Briretec.Mos.Core.Interaction
{
	public abstract class MonActionResponse { }
}
