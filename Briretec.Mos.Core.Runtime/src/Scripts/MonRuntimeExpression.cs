using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Briretec.Common.Utils;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Runtime.Method;
using Briretec.Mos.Core.Runtime.Properties;
using Briretec.Mos.Core.Runtime.Scripts.Js;
using Briretec.Mos.Core.Runtime.TaskDispatcher;
using Briretec.Mos.Core.Scripts;
using Briretec.Mos.Core.Scripts.Runtime;
using Briretec.Mos.Core.Scripts.Runtime.Js;
using Briretec.Mos.Core.Security.Runtime;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.Tags.Runtime;
using Briretec.Mos.Core.Utils;
using Jint;
using Jint.Runtime.Interop;

namespace Briretec.Mos.Core.Runtime.Scripts
{
    /// <summary>
    /// Runtime side of an expression: its code runs on a Jint engine, wrapped in the expression
    /// function, after the code of its linked modules. Each run sees the execution context
    /// ('context'), the MOS helpers and the states of its data triggers; the value the function
    /// returns, converted to the expression's data type, becomes the expression's value state,
    /// unless it is MosUtils.DoNothing.
    /// </summary>
    public sealed class MonRuntimeExpression : MonRuntimeLocalClientAccessObject<MonExpression, MonExpressionPrototype, MonRuntimeInfo>,
        IMonRuntimeExpression
    {
        private readonly object _stateLock = new object();
        private readonly object _executionLock = new object();
        private readonly ConcurrentDictionary<Type, MonQueuedTaskInfo> _queuedTaskInfos = new ConcurrentDictionary<Type, MonQueuedTaskInfo>();
        /// <summary>
        /// Queued runs in their order; each queued task runs the first of them.
        /// </summary>
        private readonly Queue<(MonRuntScriptArgs Args, Action<MonQueuedCompleteCallbackArgs<MonRuntScriptArgs>> Callback)> _waiting =
            new Queue<(MonRuntScriptArgs, Action<MonQueuedCompleteCallbackArgs<MonRuntScriptArgs>>)>();
        private readonly MonRuntimeExecuteExpressionProperty _execute;
        private readonly MonJsExecutionContext _jsContext;
        private MonFinalValueState _state;
        /// <summary>
        /// Null until the first run and after every change of the code or of the linked modules.
        /// </summary>
        private Engine _engine;
        private MonExecuteExpressionQueuedTask _lastTask;
        private uint _updateRate;
        private bool _argumentsChanged;

        public MonRuntimeExpression([NotNull] MonExpression creator) : base(creator)
        {
            _state = new MonFinalValueState(null, null, MonMosUtils.InitialStatus, DateTime.UtcNow, null);
            _execute = new MonRuntimeExecuteExpressionProperty(this);
            _jsContext = new MonJsExecutionContext(this);
        }

        public event EventHandler<MonDataSourceValuesChanged> ValueChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised when the method arguments of the expression were added, removed or changed.
        /// </summary>
        public event EventHandler<MonMethodChangedArgs> ArgumentsChanged;

        #region State of the design object

        private MonExpressionPrototype Current
        {
            get
            {
                GetKnownState(MonRuntimeStateType.Current, out var prototype);
                return prototype;
            }
        }

        public override MonDataType DataType => Current?.DataType ?? MonExpression.DEFAULT_EXPRESSION_DATA_TYPE;

        /// <summary>
        /// Clients read the value of an expression; only its script sets it.
        /// </summary>
        public MonTagAccessRights AccessRights => MonTagAccessRights.Read;

        /// <summary>
        /// The fastest update rate of its triggers; 0 without triggers.
        /// </summary>
        public uint UpdateRate => _updateRate;

        public override MonClientAccessCategory Category => MonClientAccessCategory.Scripts;

        public IEnumerable<MonRuntimeMethodInputArgument> InputArguments => ChildNodes<MonRuntimeMethodInputArgument>().ToArray();

        public IEnumerable<MonRuntimeMethodOutputArgument> OutputArguments => ChildNodes<MonRuntimeMethodOutputArgument>().ToArray();

        #endregion

        #region Life cycle

        protected override void UpdateSnapshotCore(MonExpression creator, MonExpressionPrototype prevPrototype, MonExpressionPrototype curPrototype)
        {
            base.UpdateSnapshotCore(creator, prevPrototype, curPrototype);

            _jsContext.Expression.SetPath(MonPathUtils.GetExpressionObviousPath(creator));

            if (prevPrototype == null || prevPrototype.Code != curPrototype.Code ||
                prevPrototype.MaxExecutionTime != curPrototype.MaxExecutionTime)
            {
                LinkModules();
            }

            if (prevPrototype == null || !Equals(prevPrototype.DataType, curPrototype.DataType))
            {
                RaisePropertyChanged(nameof(DataType));
            }

            // Changed arguments make the snapshot of the expression change as well.
            _argumentsChanged = true;
        }

        protected override void OnChildAttached(IMonRuntimeObject child)
        {
            base.OnChildAttached(child);
            OnChildChanged(child);
        }

        protected override void OnChildDetached(IMonRuntimeObject child)
        {
            base.OnChildDetached(child);
            OnChildChanged(child);
        }

        private void OnChildChanged(IMonRuntimeObject child)
        {
            if (child is MonRuntimeMethodInputArgument || child is MonRuntimeMethodOutputArgument)
            {
                _argumentsChanged = true;
            }
            else if (child is MonRuntimeLinkedModule)
            {
                LinkModules();
            }
        }

        protected override void FinalActionCore()
        {
            base.FinalActionCore();

            CheckUpdateRate();

            if (_argumentsChanged)
            {
                _argumentsChanged = false;
                ArgumentsChanged?.Invoke(this, new MonMethodChangedArgs(InputArguments, OutputArguments));
            }
        }

        protected override void RunCore(bool isStarting)
        {
            CheckUpdateRate();
        }

        protected override void DeadCore(bool isStopping)
        {
            LinkModules();
        }

        protected override void FillProperties(MonRuntimeObjectPropertyCollection properties)
        {
            base.FillProperties(properties);
            properties.Add(_execute);
        }

        #endregion

        #region IMonRuntimeExpression

        public void CheckUpdateRate()
        {
            var rate = ChildNodes<IMonRuntimeExpressionTrigger>()
                .Select(x => x.UpdateRate)
                .Where(x => x > 0)
                .DefaultIfEmpty(0u)
                .Min();

            if (rate != _updateRate)
            {
                _updateRate = rate;
                RaisePropertyChanged(nameof(UpdateRate));
            }
        }

        /// <summary>
        /// Drops the engine, so the next run builds it again from the current code and modules.
        /// </summary>
        public void LinkModules()
        {
            lock (_executionLock)
            {
                _engine = null;
            }
        }

        /// <summary>
        /// A synchronous run executes at once in the calling thread. An asynchronous one waits in
        /// the queue of the task dispatcher, at most ExecutionQueueSize runs; when it is full the
        /// new run is dropped, or with DiscardOldest the oldest waiting run gives it its place.
        /// completeCallback is called after the run, or when it is dropped.
        /// </summary>
        public void RunScript(MonRuntScriptArgs args, Action<MonQueuedCompleteCallbackArgs<MonRuntScriptArgs>> completeCallback = null)
        {
            if (args == null) throw new ArgumentNullException(nameof(args));

            var dispatcher = RuntimeContext?.TaskDispatcher;
            if (!args.RunAsync || dispatcher == null || !dispatcher.IsStarted)
            {
                Execute(args, completeCallback);
                return;
            }

            var prototype = Current;
            var queueSize = Math.Max(1, prototype?.ExecutionQueueSize ?? MonExpression.DEFAULT_EXECUTION_QUEUE_SIZE);
            (MonRuntScriptArgs Args, Action<MonQueuedCompleteCallbackArgs<MonRuntScriptArgs>> Callback) dropped = (null, null);

            lock (_waiting)
            {
                if (_waiting.Count >= queueSize && prototype?.DiscardOldest == true)
                {
                    dropped = _waiting.Dequeue();
                    _waiting.Enqueue((args, completeCallback));
                }
                else
                {
                    var task = new MonExecuteExpressionQueuedTask(this, RunNextWaiting, args, null);
                    var result = dispatcher.EnqueueExpensive<MonExecuteExpressionQueuedTask, MonRuntScriptArgs>(task, _lastTask, queueSize);

                    if (result.Result == MonQueueOperationResultKind.Ok)
                    {
                        _waiting.Enqueue((args, completeCallback));
                        _lastTask = task;
                    }
                    else
                    {
                        dropped = (args, completeCallback);
                    }
                }
            }

            if (dropped.Args != null)
            {
                dropped.Args.ServiceResult = MonValueStatus.BadTooManyOperations;
                dropped.Callback?.Invoke(new MonQueuedCompleteCallbackArgs<MonRuntScriptArgs>(dropped.Args));
            }
        }

        private void RunNextWaiting(MonRuntScriptArgs iteration)
        {
            (MonRuntScriptArgs Args, Action<MonQueuedCompleteCallbackArgs<MonRuntScriptArgs>> Callback) next;

            lock (_waiting)
            {
                if (_waiting.Count == 0) return;
                next = _waiting.Dequeue();
            }

            Execute(next.Args, next.Callback);
        }

        private void Execute(MonRuntScriptArgs args, Action<MonQueuedCompleteCallbackArgs<MonRuntScriptArgs>> completeCallback)
        {
            try
            {
                if (!IsDead)
                {
                    lock (_executionLock)
                    {
                        RunScriptCore(args);
                    }
                }
            }
            finally
            {
                completeCallback?.Invoke(new MonQueuedCompleteCallbackArgs<MonRuntScriptArgs>(args));
            }
        }

        private void RunScriptCore(MonRuntScriptArgs args)
        {
            var prototype = Current;
            if (prototype == null) return;

            object result;
            try
            {
                if (_engine == null)
                {
                    _engine = CreateEngine(prototype);
                }

                _jsContext.SetParams(args.TriggerId, args.SignalTime);
                FillData(args);
                _jsContext.InputArguments.SetUnderlying(args.InputArguments ?? new Dictionary<string, MonJsInputArgument>());
                _jsContext.OutputArguments.SetUnderlying(args.OutputArguments ?? new Dictionary<string, MonJsOutputArgument>());

                result = _engine.Invoke(MonJintUtils.EXPRESSION_FUNCTION_NAME).ToObject();
            }
            catch (Exception e)
            {
                Log(string.Format(Resources.Error_MonRuntimeExpression_RunScriptCore_Failed_to_execute_expression___0_, e.Message),
                    MonLogEventType.Warning);

                args.ServiceResult = MonValueStatus.Bad;
                GetValueState(out var last);
                SetState(new MonFinalValueState(last.SourceValue, last.ActualValue, MonValueStatus.Bad, DateTime.UtcNow, e));
                return;
            }

            // The script keeps the last value.
            if (result is MonJsDoNothing) return;

            var state = ToExpressionState(result, args.SignalTime);
            args.ServiceResult = state.Status;
            SetState(state);
        }

        /// <summary>
        /// Builds the engine: the global objects, the code of the linked modules in their order
        /// and the expression's code wrapped in the expression function.
        /// </summary>
        private Engine CreateEngine(MonExpressionPrototype prototype)
        {
            var options = new Options
            {
                Strict = MonJintUtils.STRICT
            };

            if (prototype.MaxExecutionTime > 0)
            {
                options.TimeoutInterval(TimeSpan.FromMilliseconds(prototype.MaxExecutionTime));
            }

            // The server's limits of statements and recursion (server.ini) hold for every run.
            var runtimeOptions = RuntimeContext.Options;
            if (runtimeOptions.JintMaxStatements > 0)
            {
                options.MaxStatements(runtimeOptions.JintMaxStatements);
            }

            if (runtimeOptions.JintMaxRecursionDepth > 0)
            {
                options.LimitRecursion(runtimeOptions.JintMaxRecursionDepth);
            }

            options.Interop.ObjectConverters.Add(new MonDotNetToJsConverter());
            options.SetTypeConverter(e => new MonJsToDotNetConverter(e));
            options.Interop.TypeResolver = new TypeResolver
            {
                MemberFilter = member => !Attribute.IsDefined(member, typeof(MonJsIgnoreMember))
            };
            // Script objects that need a licence check it on every access to their members.
            options.Interop.MemberAccessor = (engine, target, member) =>
            {
                if (target is MonJsDependingObject dependingObject)
                {
                    dependingObject.CheckLicense2(member);
                }

                return null;
            };

            var result = new Engine(options);
            result.SetValue(MonJintUtils.EXECUTION_CONTEXT_VAR_NAME, _jsContext);
            result.SetValue(MonJintUtils.MOS_UTILS_OBJECT_NAME, new MonJsMosUtils(this));
            result.SetValue(MonJintUtils.ODBC_OBJECT_NAME, new MonJsOdbc(this));
            result.SetValue(MonJintUtils.FILES_OBJECT_NAME, new MonJsFiles(this));
            result.SetValue(MonJintUtils.DIRECTORIES_OBJECT_NAME, new MonJsDirectories(this));
            result.SetValue(MonJintUtils.PROCESS_OBJECT_NAME, new MonJsProcess(this));
            result.SetValue(MonJsTextUtils.TEXT_UTILS_REFERENCE_NAME, new MonJsTextUtils());
            result.SetValue(MonJsCryptoUtils.CRYPTO_UTILS_REFERENCE_NAME, new MonJsCryptoUtils());
            result.SetValue(MonJsBuiltin.OBJECT_NAME, new MonJsBuiltin(this));
            result.SetValue(MonJintUtils.VALUE_STATE_TYPE_REFERENCE_NAME, TypeReference.CreateTypeReference(result, typeof(MonJsValueState)));

            foreach (var linkedModule in ChildNodes<MonRuntimeLinkedModule>())
            {
                if (linkedModule.Module is MonRuntimeModule module && module.Program.HasValue)
                {
                    var program = module.Program.Value;
                    result.Execute(program);
                }
            }

            result.Execute(string.Format(MonJintUtils.EXPRESSION_CODE_DECORATION_FORMAT, MonJintUtils.EXPRESSION_FUNCTION_NAME,
                prototype.Code));

            return result;
        }

        /// <summary>
        /// The trigger that started the run shows the values it brought, every other data trigger
        /// the current state of its source.
        /// </summary>
        private void FillData(MonRuntScriptArgs args)
        {
            var data = _jsContext.Data.Underlying;
            data.Clear();

            foreach (var trigger in ChildNodes<MonRuntimeDataTrigger>())
            {
                if (trigger.Label == args.TriggerId && args.Values != null)
                {
                    trigger.JsObject.SetValue(args.Values);
                }
                else
                {
                    trigger.GetDataSource(out var source);
                    if (source != null)
                    {
                        source.GetValueState(out var sourceState);
                        trigger.JsObject.SetValue(sourceState);
                    }
                }

                data[trigger.Label] = trigger.JsObject;
            }
        }

        /// <summary>
        /// A returned ValueState gives value, status and time; any other value is a good value at
        /// the signal time. The value is converted to the expression's data type.
        /// </summary>
        private MonFinalValueState ToExpressionState(object result, DateTime signalTime)
        {
            object sourceValue = result;
            MonRuntimeValueStatus status = MonValueStatus.Good;
            var time = signalTime;

            if (result is MonJsValueState valueState)
            {
                sourceValue = valueState.Value;
                status = new MonRuntimeValueStatus(valueState.Status);
                time = DateTime.SpecifyKind(valueState.Time, DateTimeKind.Utc);
            }

            var dataType = DataType;
            try
            {
                return new MonFinalValueState(sourceValue, dataType.ConvertValueFrom(sourceValue, Strict), status, time, null);
            }
            catch (OverflowException ex)
            {
                return new MonFinalValueState(sourceValue, dataType.GetDefaultValue(), MonValueStatus.BadNumericOverflow, time, ex);
            }
            catch (Exception ex)
            {
                return new MonFinalValueState(sourceValue, dataType.GetDefaultValue(), MonValueStatus.BadTypeMismatch, time, ex);
            }
        }

        #endregion

        #region Values

        public void GetValueState(out MonFinalValueState state)
        {
            lock (_stateLock)
            {
                state = _state;
            }
        }

        /// <summary>
        /// Stores the state; ValueChanged is raised when its status or value differ from the last.
        /// </summary>
        private void SetState(MonFinalValueState state)
        {
            bool changed;
            lock (_stateLock)
            {
                var last = _state;
                changed = !Equals(last.Status, state.Status) || !MonMosUtils.IsEqualValues(last.ActualValue, state.ActualValue);
                _state = state;
            }

            if (changed)
            {
                ValueChanged?.Invoke(this, new MonDataSourceValuesChanged(new[] { state }));
            }
        }

        #endregion

        #region IMonTaskProducer

        public MonQueuedTaskInfo GetQueuedTaskInfo<T>() where T : IMonQueuedTaskBase
        {
            return GetQueuedTaskInfo(typeof(T));
        }

        public MonQueuedTaskInfo GetQueuedTaskInfo(Type taskType)
        {
            return _queuedTaskInfos.GetOrAdd(taskType, _ => new MonQueuedTaskInfo());
        }

        #endregion

        private void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
