/*
 * Queue operation outcomes; Success equals Ok (1), and Default is 0.
 */
namespace Briretec.Mos.Core.Runtime.TaskDispatcher
{
    public enum MonQueueOperationResultKind
    {
        Default,
        Ok,
        Success = Ok,
        Overflow,
        Destroyed
    }
}
