/*
 * Common base for dispatcher task iterations; each subclass defines its own Destroy.
 */
namespace Briretec.Mos.Core.Runtime.TaskDispatcher
{
    public abstract class MonTaskIterationBase
    {
        public abstract void Destroy();
    }
}
