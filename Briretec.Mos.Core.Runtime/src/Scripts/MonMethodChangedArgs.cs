/*
 * Event data that carries a method's input and output argument sequences.
 */
using System;
using System.Collections.Generic;
using Briretec.Mos.Core.Runtime.Method;

namespace Briretec.Mos.Core.Runtime.Scripts
{
    public class MonMethodChangedArgs : EventArgs
    {
        public MonMethodChangedArgs(IEnumerable<MonRuntimeMethodInputArgument> inputArguments, IEnumerable<MonRuntimeMethodOutputArgument> outputArguments)
        {
            // Null sequences become empty arrays, so handlers can enumerate both without null
            // checks.
            InputArguments = inputArguments ?? Array.Empty<MonRuntimeMethodInputArgument>();
            OutputArguments = outputArguments ?? Array.Empty<MonRuntimeMethodOutputArgument>();
        }

        public IEnumerable<MonRuntimeMethodInputArgument> InputArguments { get; }

        public IEnumerable<MonRuntimeMethodOutputArgument> OutputArguments { get; }
    }
}
