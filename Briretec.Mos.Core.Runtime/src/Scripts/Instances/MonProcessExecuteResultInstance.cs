/*
 * Hands scripts the outcome of a waited process run: whether it exited, its exit code and its
 * captured standard output. All three are read-only properties, since their setters are private
 * and only the constructor assigns them.
 */
#region

using Jurassic;
using Jurassic.Library;

#endregion

namespace Briretec.Mos.Core.Runtime.Scripts.Instances
{
    public sealed class MonProcessExecuteResultInstance : ObjectInstance
    {
        public MonProcessExecuteResultInstance(ScriptEngine engine, bool hasExited, int exitCode, string output) :
            base(engine)
        {
            HasExited = hasExited;
            ExitCode = exitCode;
            Output = output;

            // Publishes the three JSProperty values on the script object.
            PopulateFields();
            PopulateFunctions();
        }

        [JSProperty(Name = "hasExited")] public bool HasExited { get; private set; }

        [JSProperty(Name = "exitCode")] public int ExitCode { get; private set; }

        [JSProperty(Name = "output")] public string Output { get; private set; }
    }
}
