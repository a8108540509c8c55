using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Core.Runtime
{
    /// <summary>
    /// The members by which the script objects of Briretec.Mos.Core.Runtime that hold no runtime object reach the
    /// runtime context.
    /// </summary>
    public sealed partial class MonRuntimeContext
    {
        /// <summary>
        /// The runtime context created last (the server runs one).
        /// </summary>
        public static MonRuntimeContext Instance { get; private set; }

        /// <summary>
        /// Finds an object by path in the tree of runtime objects; the runtime keeps only the live
        /// tree, so every state type looks there.
        /// </summary>
        public bool TryFindObject<T>(MonRuntimeStateType stateType, MonWeakPath path, out T obj) where T : class, IMonRuntimeObject
        {
            return TryFindObject(path, out obj);
        }
    }
}
