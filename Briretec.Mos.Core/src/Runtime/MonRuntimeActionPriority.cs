/*
 * Three priority levels; FirstOfAll is 0, so it is the default value.
 */
namespace Briretec.Mos.Core.Runtime {
    public enum MonRuntimeActionPriority {
        FirstOfAll,
        DoesntMatter,
        PostAction
    }
}
