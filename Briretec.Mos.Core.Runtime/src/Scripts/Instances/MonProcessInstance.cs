/*
 * Lets scripts start external programs, either without waiting or with a timed wait that captures
 * standard output. Both entry points call StartDemoIfNotLicensed from the licensed base before
 * doing anything else. With UseShellExecute false, fileName is started as an executable directly,
 * not through a shell file association.
 */
#region

using System.Diagnostics;
using Jurassic;
using Jurassic.Library;

#endregion

namespace Briretec.Mos.Core.Runtime.Scripts.Instances
{
    public sealed class MonProcessInstance : MonJurassicLicensedInstance
    {
        public MonProcessInstance(IMonRuntimeObject target, ScriptEngine engine) : base(target, engine)
        {
            PopulateFields();
            PopulateFunctions();
        }

        [JSFunction(Name = "run")]
        public BooleanInstance Run(string fileName, string args)
        {
            StartDemoIfNotLicensed();

            // Disposing only releases the handle. The started program keeps running after this
            // method returns.
            using (var proc = new Process())
            {
                proc.StartInfo.FileName = fileName;
                proc.StartInfo.Arguments = args;
                proc.StartInfo.UseShellExecute = false;
                proc.StartInfo.RedirectStandardOutput = false;

                // Start throws rather than returning false when the executable cannot be found.
                var started = proc.Start();

                return (BooleanInstance) MonJurassicUtils.ToJurassic(Engine, started);
            }
        }

        [JSFunction(Name = "runAndWait")]
        public MonProcessExecuteResultInstance RunAndWait(string fileName, string args, int millis)
        {
            StartDemoIfNotLicensed();

            using (var proc = new Process())
            {
                proc.StartInfo.FileName = fileName;
                proc.StartInfo.Arguments = args;
                proc.StartInfo.UseShellExecute = false;
                proc.StartInfo.RedirectStandardOutput = true;

                proc.Start();

                // Reading starts before the wait so that a child filling the output pipe cannot
                // block while nobody drains it.
                var outputTask = proc.StandardOutput.ReadToEndAsync();
                // millis is the timeout in milliseconds; -1 waits indefinitely.
                var exited = proc.WaitForExit(millis);
                var output = string.Empty;
                if (exited)
                {
                    // On timeout the output stays empty and the child is left running.
                    output = outputTask.Result;
                }

                // An exit code of -1 marks a process that had not exited when the wait ended.
                return new MonProcessExecuteResultInstance(Engine, exited, proc.HasExited ? proc.ExitCode : -1, output);
            }
        }
    }
}
