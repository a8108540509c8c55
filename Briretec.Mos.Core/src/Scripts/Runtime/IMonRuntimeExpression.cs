/*
 * A runtime expression that is both a data source and a task producer. It runs its script with
 * arguments, links modules, checks its update rate and exposes method-style input and output
 * arguments.
 */
using System;
using System.Collections.Generic;
using Briretec.Mos.Core.DataSources.Runtime;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Runtime.Method;
using Briretec.Mos.Core.Runtime.TaskDispatcher;

namespace Briretec.Mos.Core.Scripts.Runtime
{
    public interface IMonRuntimeExpression : IMonRuntimeDataSource, IMonTaskProducer
    {
        void CheckUpdateRate();
        /// <summary>
        /// completeCallback defaults to null, so callers may omit it.
        /// </summary>
        void RunScript(MonRuntScriptArgs args, Action<MonQueuedCompleteCallbackArgs<MonRuntScriptArgs>> completeCallback = null);
        
        void LinkModules();

        IEnumerable<MonRuntimeMethodInputArgument> InputArguments { get; }
        IEnumerable<MonRuntimeMethodOutputArgument> OutputArguments { get; }
    }
}
