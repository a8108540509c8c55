/*
 * Store exception for REST failures, carrying only a message to its base.
 */
namespace Briretec.Mos.Stores.Runtime.Rest
{
    public sealed class MonHttpRestException : Briretec.Mos.Core.Stores.Runtime.MonStoreException
    {
        public MonHttpRestException(string message) : base(message)
        {
        }
    }
}
