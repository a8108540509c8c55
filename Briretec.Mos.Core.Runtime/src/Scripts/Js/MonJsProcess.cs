/*
 * Lets scripts start external programs. Run starts a program and returns at once with whether it
 * started. RunAndWait captures the program's standard output, waits up to a time limit, and packs
 * completion, exit code and output into a MonProcessExecuteResultInstance. Each call builds and
 * disposes its own Process, so calls share no state.
 */
using System.Diagnostics;
using Briretec.Mos.Core.Scripts.Runtime.Js;

namespace Briretec.Mos.Core.Runtime.Scripts.Js
{
    [MonJsLicensedMember("scripts", "ODBC-IO-Process")]
    public sealed class MonJsProcess : MonJsDependingObject
    {
        public MonJsProcess(IMonRuntimeObject target) : base(target)
        {
        }

        public bool Run(string fileName, string args)
        {
            using (var process = new Process())
            {
                process.StartInfo.FileName = fileName;
                process.StartInfo.Arguments = args;
                // Shell execution is off, so the file name is started directly, and the child's
                // output is not captured.
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.RedirectStandardOutput = false;

                return process.Start();
            }
        }

        public MonProcessExecuteResultInstance RunAndWait(string fileName, string args, int millis)
        {
            using (var process = new Process())
            {
                process.StartInfo.FileName = fileName;
                process.StartInfo.Arguments = args;
                // Redirecting standard output requires UseShellExecute to be false.
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.RedirectStandardOutput = true;

                process.Start();
                // Reading starts before the wait so that a child writing a lot of output cannot
                // stall on a full pipe while this thread waits.
                var outputTask = process.StandardOutput.ReadToEndAsync();
                var hasExited = process.WaitForExit(millis);
                var output = string.Empty;

                // Output is drained while waiting; it is returned only after exit, and on timeout
                // it stays empty.
                if (hasExited)
                {
                    output = outputTask.Result;
                }

                // Exit status is checked again here. If the child ended just after the timeout,
                // ExitCode is real while hasExited is false and the output is empty. If the child
                // is still running, -1 is reported.
                return new MonProcessExecuteResultInstance(hasExited, process.HasExited
                    ? process.ExitCode
                    : -1, output);
            }
        }
    }

    public sealed class MonProcessExecuteResultInstance : MonJsObject
    {
        public MonProcessExecuteResultInstance(bool hasExited, int exitCode, string output)
        {
            HasExited = hasExited;
            ExitCode = exitCode;
            Output = output;
        }

        public bool HasExited { get; }

        public int ExitCode { get; }

        public string Output { get; }
    }
}
