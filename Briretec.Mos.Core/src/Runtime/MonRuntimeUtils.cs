using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Core.Runtime
{
    /// <summary>
    /// Shortcuts on runtime objects.
    /// </summary>
    public static class MonRuntimeUtils
    {
        /// <summary>
        /// The id of the object in its current state.
        /// </summary>
        public static MonIdBase GetId(this IMonRuntimeObject runtimeObject)
        {
            return runtimeObject.GetId(MonRuntimeStateType.Current);
        }
    }
}
