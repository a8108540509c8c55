/*
 * Holds runtime settings fixed at construction: a safe-mode flag plus limits on statement count
 * and recursion depth for Jint scripts and on loops and recursion for Scriban templates. The
 * values are stored exactly as given, without validation.
 */
namespace Briretec.Mos.Core.Runtime
{
    public class MonRuntimeOptions
    {
        public MonRuntimeOptions(
            bool safeMode, int jintMaxStatements, int jintMaxRecursionDepth, int scribanLoopLimit, int scribanRecursiveLimit)
        {
            SafeMode = safeMode;
            JintMaxStatements = jintMaxStatements;
            JintMaxRecursionDepth = jintMaxRecursionDepth;
            ScribanLoopLimit = scribanLoopLimit;
            ScribanRecursiveLimit = scribanRecursiveLimit;
        }

        public bool SafeMode { get; }
        public int JintMaxStatements { get; }
        public int JintMaxRecursionDepth { get; }
        public int ScribanLoopLimit { get; }
        public int ScribanRecursiveLimit { get; }
    }
}
