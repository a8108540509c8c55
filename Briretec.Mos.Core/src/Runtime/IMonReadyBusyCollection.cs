/*
 * A collection that reports through InProgress whether work on it is in progress.
 */
namespace Briretec.Mos.Core.Runtime
{
    public interface IMonReadyBusyCollection
    {
        bool InProgress { get; }
    }
}
