/*
 * Exposes one shared static NotFound instance and a parameterless constructor.
 */
namespace Briretec.Mos.Core.Runtime
{
    public class MonRuntimeInfo
    {
        public MonRuntimeInfo() {}

        public static readonly MonRuntimeInfoNotFound NotFound = new MonRuntimeInfoNotFound();
    }
}
