/*
 * Carries one script run request: the trigger id, whether to run asynchronously, the signal time,
 * the origin, any new values and an init flag, with optional method arguments and JS argument
 * maps. The two shorter constructors fill in origin Other and no values. The method-call
 * constructor also forces synchronous, non-init runs.
 */
using System.Collections.Generic;
using System;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.Runtime.TaskDispatcher;
using Briretec.Mos.Core.Scripts.Runtime.Js;
using Briretec.Mos.Core.Tags.Runtime;

namespace Briretec.Mos.Core.Scripts.Runtime
{
    public class MonRuntScriptArgs : MonTaskIterationBase
    {
        public MonRuntScriptArgs(
            string triggerId,
            bool runAsync,
            DateTime signalTime,
            bool isInitialize)
            : this(triggerId, runAsync, signalTime, MonRunScriptOrigin.Other, null, isInitialize)
        {

        }

        public MonRuntScriptArgs(string triggerId, DateTime signalTime, MonExpressionMethodArguments methodArguments)
            : this(triggerId, false, signalTime, MonRunScriptOrigin.Other, null, false)
        {
            MethodArguments = methodArguments;
        }

        /// <summary>
        /// Starts as MonValueStatus.Good, and callers may overwrite it.
        /// </summary>
        public MonRuntimeValueStatus ServiceResult { get; set; } = MonValueStatus.Good;

        public MonRuntScriptArgs(
            string triggerId,
            bool runAsync,
            DateTime signalTime,
            MonRunScriptOrigin origin,
            IEnumerable<MonFinalValueState> values,
            bool isInit)
        {
            TriggerId = triggerId;
            RunAsync = runAsync;
            SignalTime = signalTime;
            Origin = origin;
            Values = values;
            IsInit = isInit;
        }

        /// <summary>
        /// Nothing to release, so the override is empty.
        /// </summary>
        public override void Destroy()
        {

        }

        public string TriggerId { get; }

        public bool RunAsync { get; }

        public DateTime SignalTime { get; }

        [CanBeNull]
        public IEnumerable<MonFinalValueState> Values { get; }

        public bool IsInit { get; }

        public MonExpressionMethodArguments MethodArguments { get; }

        // For JS purposes
        [CanBeNull]
        public Dictionary<string, MonJsInputArgument> InputArguments { get; set; }

        [CanBeNull]
        public Dictionary<string, MonJsOutputArgument> OutputArguments { get; set; }

        public MonRunScriptOrigin Origin { get; }
    }
}
