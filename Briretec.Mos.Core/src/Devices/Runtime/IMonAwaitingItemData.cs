/*
 * Lets an awaiting item describe itself as a text hint.
 */
namespace Briretec.Mos.Core.Devices.Runtime
{
    public interface IMonAwaitingItemData
    {
        string GetHint();
    }
}
