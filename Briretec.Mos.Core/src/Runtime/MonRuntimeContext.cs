/*
 * Acts as the root of the runtime hierarchy and keeps every runtime object in one map keyed by its
 * stamp. Run registers a runtime object for each tracking node that has one. It then runs a fixed
 * pipeline over that map: snapshot passes, attaching objects under their design-time parents, and,
 * outside safe mode, the before-final, final-action, run and after-final sweeps. After that it
 * starts the task dispatcher. Stop reverses this: it stops the dispatcher, kills and collects
 * every object, and releases the license manager, which counts licensed objects as they are
 * registered. The manager shortcuts resolve fixed one-point paths from the root on every access.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using Briretec.Common.Infrastructure.Errors;
using Briretec.Common.Utils;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.OpcUa;
using Briretec.Mos.Core.OpcUa.Runtime;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.ServerManagement;
using Briretec.Mos.Core.ServerManagement.Runtime;
using Briretec.Mos.Core.Stores;
using Briretec.Mos.Core.Stores.Runtime;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.Tags.Runtime;
using Briretec.Mos.Core.TimeSeries;
using Briretec.Mos.Core.TimeSeries.Runtime;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Core.Scripts;
using Briretec.Mos.Core.Scripts.Runtime;
using Briretec.Mos.License;
using MoreLinq.Extensions;

namespace Briretec.Mos.Core.Runtime
{
    public sealed partial class MonRuntimeContext : MonRuntimeHierarchy
    {
        /// <summary>
        /// Receives every Log call, and supplies SyncRoot.
        /// </summary>
        private readonly IMonServerContext _context;
        /// <summary>
        /// Every registered runtime object, keyed by stamp. Each pipeline sweep enumerates it.
        /// CollectGarbage removes entries while enumerating, which a ConcurrentDictionary permits.
        /// </summary>
        private readonly ConcurrentDictionary<MonObjectStamp, IMonRuntimeObject> _full = new ConcurrentDictionary<MonObjectStamp, IMonRuntimeObject>();

        public MonRuntimeContext(IMonServerContext context, MonRuntimeOptions options)
        {
            Options = options ?? throw new ArgumentNullException(nameof(options));
            _context = context ?? throw new ArgumentNullException(nameof(context));
            Instance = this;

            LicenseManager = new MonLicenseManager();
        }

        /// <summary>
        /// Each path has a single point naming a manager id and type, so it is looked up directly
        /// among the root's children.
        /// </summary>
        private readonly MonWeakPath _opcUaManagerPath = new MonWeakPath(new[] { new MonWeakPathPoint(MonOpcUaManager.OpcUaManagerId, MonObjectType.OpcUaManager) });
        private readonly MonWeakPath _serverManagerPath = new MonWeakPath(new[] { new MonWeakPathPoint(MonServerManager.MonServerManagerId, MonObjectType.ServerManager) });
        private readonly MonWeakPath _tagManagerPath = new MonWeakPath(new[] { new MonWeakPathPoint(MonTagManager.TagsManagerId, MonObjectType.TagsManager) });
        private readonly MonWeakPath _deviceManagerPath = new MonWeakPath(new[] { new MonWeakPathPoint(MonDeviceManager.DeviceManagerId, MonObjectType.DeviceManager) });
        private readonly MonWeakPath _timeSeriesManagerPath = new MonWeakPath(new[] { new MonWeakPathPoint(MonTimeSeriesManager.TimeSeriesManagerId, MonObjectType.TimeSeriesManager) });
        private readonly MonWeakPath _scriptManagerPath = new MonWeakPath(new[] { new MonWeakPathPoint(MonScriptManager.ScriptManagerId, MonObjectType.ScriptManager) });
        private readonly MonWeakPath _storeManagerPath = new MonWeakPath(new[] { new MonWeakPathPoint(MonStoreManager.StoreManagerId, MonObjectType.StoreManager) });

        public void Run(IMonContext context, MonProgressReporter reporter)
        {
            // Only a server context carries the dispatcher settings used below. Any other context
            // throws before anything is registered.
            if (!(context is IMonServerContext serverContext)) throw new InvalidOperationException(Resources.Error_BadExecutionContext);

            LicenseManager.CollectDeviceInfo();

            // A missing device id is logged as fatal, but Run carries on.
            if(LicenseManager.CurrentDeviceId == null) Log(LicenseManager, "Failed to generate device id. The ID can't be determined, please use a USB dongle.", MonLogEventType.Fatal);

            // Subscribing before RefreshLicenses lets messages raised during the refresh reach the
            // log. Stop removes the handler again.
            LicenseManager.PrintMessage += OnPrintMessage;

            try
            {
                // License failures are logged as fatal and do not stop Run. Each inner exception
                // of an AggregateException gets its own log entry.
                LicenseManager.RefreshLicenses();
            }
            catch (AggregateException aggregateException)
            {
                foreach (var exception in aggregateException.InnerExceptions)
                {
                    Log(LicenseManager, exception.Message, MonLogEventType.Fatal);
                }
            }
            catch (Exception ex)
            {
                var message = string.Format(Resources.Error_MonRuntimeServerManager_UnableToCollectInfoAboutInstalledLicenses, ex.Message);
                Log(LicenseManager, message, MonLogEventType.Fatal);
            }

            // The dispatcher is created and configured here but started only at the end of Run. In
            // safe mode it is created and never started.
            TaskDispatcher = new MonTaskDispatcher(this);
            TaskDispatcher.UseSettings(serverContext.DispatcherSettings);

            // A pre-order walk registers each parent before its children. Only nodes whose
            // HasRuntimeObject is set get a runtime object.
            MonTreeUtils.DepthFirstAction<IMonTrackingObject>(MonTreeTraversalOrder.PreOrder, (IMonTrackingObject) context, x => x.GetChildItems().ToArray(), x =>
            {
                if (x.HasRuntimeObject) RegisterObject(x);
            });

            // One parameter object is shared by every pass, so the same reporter follows the whole
            // pipeline.
            var pipelineParams = new MonPipelineParameters(reporter);
            // Snapshots are taken for all objects before any of them is attached into the
            // hierarchy.
            CurrentStatesPass(pipelineParams)
                .ResolveAttach(pipelineParams);

            // Safe mode stops once the structure is built. No final action or Run is called on any
            // object.
            if (Options.SafeMode) return;

            BeforeFinalAction(pipelineParams)
                .FinalActions(true, pipelineParams)
                .AfterFinalAction(pipelineParams);

            TaskDispatcher.Start();
        }

        public void Stop(MonProgressReporter reporter)
        {
            //kill normal execution flow
            TaskDispatcher.Stop();

            var pipelineParams = new MonPipelineParameters(reporter);
            //kill all runtime objects
            foreach (var pair in _full)
                pair.Value.Kill();
            CollectGarbage(true, pipelineParams);

            // The handler is removed before Dispose, so disposal messages are not logged through
            // this context.
            LicenseManager.PrintMessage -= OnPrintMessage;
            LicenseManager.Dispose();
            Log(this, "End of MonRuntimeContext.Stop.", MonLogEventType.Debug);
        }

        #region helper_methods

        /// <summary>
        /// Builds the runtime instance from its creator, binds it to this context, counts it
        /// against the license by kind, and stores it by stamp.
        /// </summary>
        public void RegisterObject(IMonTrackingObject creator)
        {
            if (creator == null) throw new ArgumentNullException(nameof(creator));

            var obj = ((IMonTrackingObjectInternal) creator).GetRuntimeInstance();
            obj.InitializeInstance(this);

            // Only the first matching kind is counted. A device is counted only when its creator
            // can be linked, and a channel is counted both as a device and as a channel. The
            // creator must then implement IMonDeviceBase, or the cast throws.
            if (obj is IMonRuntimeDeviceBase deviceBase)
            {
                if (((IMonDeviceBase) creator).CanBeLinked)
                {
                    LicenseManager.IncrementDevices(deviceBase.FeatureBase);
                    if (deviceBase.IsChannel) LicenseManager.IncrementChannels(deviceBase.FeatureBase);
                }
            }
            else if (obj is IMonRuntimeExpression) LicenseManager.IncrementExpressions();
            else if (obj is MonRuntimeTimeSeries) LicenseManager.IncrementTimeSeries();
            else if (obj is MonRuntimeTag) LicenseManager.IncrementTags("adv-feat");

            // A duplicate stamp throws here, after InitializeInstance has run and the license
            // counts have already been raised.
            if (!_full.TryAdd(obj.Stamp, obj)) throw new SomethingWentWrongException(String.Format(Resources.Error_MonRuntimeManager_RuntimeObjectWithSameStampAlreadyExists, obj.Stamp));
        }
        #endregion

        /// <summary>
        /// Three complete sweeps, each finished for all objects before the next starts. This way
        /// every AfterUpdateSnapshot runs after all objects have their new snapshot. The reporter
        /// may be null.
        /// </summary>
        public MonRuntimeContext CurrentStatesPass(MonPipelineParameters @params)
        {
            var reporter = @params.Reporter;
            reporter?.SetCurrentStage(MonProgressReportStage.RUNTIME_PROTOTYPE);

            // before unloading state of each dynamic element to its runtime object
            // function must prepare object for upcoming changes
            foreach (var pair in _full)
            {
                pair.Value.BeforeUpdateSnapshot();
                reporter?.SetCurrentSubjects(pair.Value);
            }

            // perform Snap.
            // there are no parent taking care of all objects
            // all should perform this action independently
            foreach (var pair in _full)
            {
                pair.Value.UpdateSnapshot();
                reporter?.SetCurrentSubjects(pair.Value);
            }

            // just after state set
            // function must trigger all updates
            foreach (var pair in _full)
            {
                pair.Value.AfterUpdateSnapshot();
                reporter?.SetCurrentSubjects(pair.Value);
            }

            return this;
        }

        public MonRuntimeContext BeforeFinalAction(MonPipelineParameters @params)
        {
            var reporter = @params.Reporter;
            reporter?.SetCurrentStage(MonProgressReportStage.RUNTIME_RUN);

            // just before running tasks started
            // function can make some changes to enable execution
            foreach (var pair in _full)
            {
                pair.Value.BeforeFinalAction();
                reporter?.SetCurrentSubjects(pair.Value);
            }

            return this;
        }

        /// <summary>
        /// A post-order walk from the root handles children before their parents. Meeting a dead
        /// object in the tree throws. Any object whose current parent is not a valid design-time
        /// parent is detached.
        /// </summary>
        public MonRuntimeContext ResolveDetach(MonPipelineParameters @params)
        {
            var reporter = @params.Reporter;
            reporter?.SetCurrentStage(MonProgressReportStage.RUNTIME_STRUCTURE);

            MonTreeUtils.DepthFirstAction<IMonRuntimeHierarchy>(MonTreeTraversalOrder.PostOrder, this, x => x.ChildNodesThroughNext<IMonRuntimeHierarchy>(),
                x =>
                {
                    if (!(x is IMonRuntimeObject obj)) return;

                    if (obj.IsDead) throw new SomethingWentWrongException(Resources.Error_MonRuntimeObject_Object_is_dead);
                    
                    if (!obj.IsValidDTParent())
                    {
                        obj.DetachFromParent(@params);
                        reporter?.SetCurrentSubjects(obj);
                    }
                });

            return this;
        }

        /// <summary>
        /// Returns true only when rt was attached somewhere. An object with a valid design-time
        /// parent is left alone and gives false.
        /// </summary>
        private bool ResolveHierarchyAttachHelper(MonPipelineParameters @params, IMonRuntimeObject rt, bool isolatedOnly)
        {
            if (rt.IsDead) throw new SomethingWentWrongException(Resources.Error_MonRuntimeObject_Object_is_dead);

            if (!rt.IsValidDTParent())
            {
                // Managers hang directly under the root, but only in the non-isolated pass.
                if (rt is IMonRuntimeManager)
                {
                    if (isolatedOnly) return false;
                    Attach(@params, rt);
                    return true;
                }
                // The design-time parent must itself be registered, or the whole resolution
                // throws.
                if (!_full.TryGetValue(rt.GetDTParentStamp(), out var currentParent))
                {
                    throw new SomethingWentWrongException(String.Format(Resources.Error_Common_Cant_Be_Null, "currentParent"));
                }

                if (isolatedOnly)
                {
                    // The parent counts as isolated when FindParent, stepping through Parent and
                    // testing IsRoot, returns null. An ancestor that is not a runtime object
                    // throws while stepping up.
                    var isolated = MonTreeUtils.FindParent<IMonRuntimeHierarchy>(currentParent,
                                                            x => x is IMonRuntimeObject parentObject ? parentObject.Parent : throw new InvalidOperationException(nameof(x)),
                                                            x => x.IsRoot) == null;
                    if (isolated)
                    {
                        currentParent.Attach(@params, rt);
                        return true;
                    }
                }
                else
                {
                    currentParent.Attach(@params, rt);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Attaches every object whose parent is not its valid design-time parent. Repeated
        /// isolated-only passes come first, and then one pass that attaches whatever remains,
        /// managers included.
        /// </summary>
        public MonRuntimeContext ResolveAttach(MonPipelineParameters @params)
        {
            var reporter = @params.Reporter;

            // The query is lazy, so each foreach below re-tests IsValidDTParent. Objects fixed by
            // an earlier pass drop out.
            var inconsistent = _full.Where(pair => !pair.Value.IsValidDTParent()).Select(x => x.Value);
            var lastInvalidCount = 0;
            var invalidCount = inconsistent.Count();
            // The loop repeats while a pass still attaches something. For example, 5 invalid
            // objects, with 3 attached in the first pass, give a count of 2 and another pass. If
            // that pass attaches 0, the count stays at 2 and the loop ends. With no invalid
            // objects, the loop never runs.
            while (lastInvalidCount != invalidCount)
            {
                lastInvalidCount = invalidCount;

                foreach (var reference in inconsistent)
                {
                    if (ResolveHierarchyAttachHelper(@params, reference, true))
                    {
                        reference.SaveDtParent();
                        --invalidCount;
                    }

                    reporter?.SetCurrentSubjects(reference);
                }
            }

            foreach (var reference in inconsistent)
            {
                if (ResolveHierarchyAttachHelper(@params, reference, false)) reference.SaveDtParent();
                reporter?.SetCurrentSubjects(reference);
            }

            return this;
        }

        /// <summary>
        /// The context's own GoAction and SavePreviousSnapshot run before those of the objects. The
        /// root's SavePreviousSnapshot does nothing.
        /// </summary>
        public MonRuntimeContext PreviousStatesPass(MonPipelineParameters parameters)
        {
            var reporter = parameters.Reporter;
            reporter?.SetCurrentStage(MonProgressReportStage.RUNTIME_PREPARE);

            // just before final tasks will be executed
            // function prepares to modification
            GoAction();
            foreach (var pair in _full)
            {
                pair.Value.GoAction();
                reporter?.SetCurrentSubjects(pair.Value);
            }

            // perform Backup.
            // there are no parent taking care of all objects
            // all should perform this action independently
            SavePreviousSnapshot();
            foreach (var pair in _full)
            {
                pair.Value.SavePreviousSnapshot();
                reporter?.SetCurrentSubjects(pair.Value);
            }

            return this;
        }

        /// <summary>
        /// Walks each direct child of the root in pre-order. A dead object gets Dead(stopping), is
        /// detached if it has a parent, and is removed from the map. A removal that finds no entry
        /// throws. A living object whose parent is dead is detached.
        /// </summary>
        public MonRuntimeContext CollectGarbage(bool stopping, MonPipelineParameters @params)
        {
            var reporter = @params.Reporter;
            reporter?.SetCurrentStage(MonProgressReportStage.RUNTIME_KILL);

            //find childs of manager and all its childs
            CopyChildNodes<IMonRuntimeObject>(out var managers);
            foreach (var rt in managers)
            {
                MonTreeUtils.DepthFirstAction<IMonRuntimeObject>(MonTreeTraversalOrder.PreOrder, rt,
                    r => ((IMonRuntimeHierarchy) r).ChildNodesThroughNext<IMonRuntimeObject>(), 
                    r =>
                {
                    if (r.IsDead)
                    {
                        r.Dead(stopping);
                        if (r.Parent != null) r.DetachFromParent(@params);

                        if (!_full.TryRemove(r.Stamp, out _))
                        {
                            throw new SomethingWentWrongException(String.Format(Resources.Error_Common_ItemNotFound, r));
                        }
                    }
                    else
                    {
                        if (r.Parent is IMonRuntimeObject parent && parent.IsDead)
                        {
                            r.DetachFromParent(@params);
                        }
                    }

                    reporter?.SetCurrentSubjects(r);
                });
            }
            
            // A second sweep drops dead objects the walk did not reach, such as ones with no place
            // in the tree. It does so without calling Dead and without throwing.
            foreach (var pair in _full)
            {
                if (pair.Value.IsDead)
                {
                    _full.TryRemove(pair.Key, out _);
                }
            }

            return this;
        }

        private void FinalActionUtils(MonRuntimeActionPriority priority, MonProgressReporter reporter)
        {
            foreach (var pair in _full)
            {
                if (pair.Value.FinalActionPriority != priority) continue;

                pair.Value.FinalAction();
                reporter?.SetCurrentSubjects(pair.Value);
            }
        }

        /// <summary>
        /// Objects that are already running are skipped, so a repeated call only starts those not
        /// yet running.
        /// </summary>
        private void RunUtils(MonRuntimeActionPriority priority, bool starting, MonProgressReporter reporter)
        {
            foreach (var pair in _full)
            {
                if (pair.Value.IsRunning || pair.Value.RunPriority != priority) continue;

                pair.Value.Run(starting);
                reporter?.SetCurrentSubjects(pair.Value);
            }
        }

        /// <summary>
        /// All three FinalAction sweeps finish before any Run sweep. Within each kind, the order is
        /// FirstOfAll, then DoesntMatter, then PostAction.
        /// </summary>
        public MonRuntimeContext FinalActions(bool starting, MonPipelineParameters @params)
        {
            var reporter = @params.Reporter;

            FinalActionUtils(MonRuntimeActionPriority.FirstOfAll, reporter);
            FinalActionUtils(MonRuntimeActionPriority.DoesntMatter, reporter);
            FinalActionUtils(MonRuntimeActionPriority.PostAction, reporter);

            RunUtils(MonRuntimeActionPriority.FirstOfAll, starting, reporter);
            RunUtils(MonRuntimeActionPriority.DoesntMatter, starting, reporter);
            RunUtils(MonRuntimeActionPriority.PostAction, starting, reporter);
            return this;
        }

        public MonRuntimeContext AfterFinalAction(MonPipelineParameters @params)
        {
            var reporter = @params.Reporter;
            // just after final tasks started
            // function notifies all task finished and all prepared
            foreach (var pair in _full)
            {
                pair.Value.AfterFinalAction();
                reporter?.SetCurrentSubjects(pair.Value);
            }

            // Runs only after every object has finished AfterFinalAction.
            _full.ForEach(p => p.Value.FinalStageInternal());

            return this;
        }

        #region cache_methods

        /// <summary>
        /// Follows the path from the root through FindChild, and succeeds only if the found
        /// object's stamp equals the path's stamp. An object recreated at the same place under a
        /// new stamp is rejected. If the found object is not a T, the cast throws instead of
        /// returning false.
        /// </summary>
        public bool TryFindObject<T>(MonStrongPath path, out T obj) where T : IMonRuntimeObject
        {
            if (path == null) throw new ArgumentNullException(nameof(path));

            var item = (T) (object) MonTreeUtils.FindTreeItemByPath<MonWeakPathPoint, IMonRuntimeHierarchy>(path.Points, this,
                                                                      (nextPoint, node) => node.FindChild(nextPoint.Type, nextPoint.Id),
                                                                      null,
                                                                      false);

            if (path.Stamp == item?.Stamp)
            {
                obj = item;
                return true;
            }

            obj = default;
            return false;
        }

        /// <summary>
        /// No stamp is checked here. A missing object or one of another type gives false through
        /// the as cast.
        /// </summary>
        public bool TryFindObject<T>(MonWeakPath path, out T obj) where T : class, IMonRuntimeObject
        {
            if (path == null) throw new ArgumentNullException(nameof(path));

            obj = MonTreeUtils.FindTreeItemByPath<MonWeakPathPoint, IMonRuntimeHierarchy>(path.Points.ToArray(), this,
                                                                        (point, node) => node.FindChild(point.Type, point.Id),
                                                                        null,
                                                                        false) as T;

            return obj != null;
        }

        /// <summary>
        /// A direct lookup by stamp, with no tree walk. A missing stamp and a wrong type both give
        /// false.
        /// </summary>
        public bool TryGetObject<T>(MonObjectStamp stamp, out T obj) where T : class, IMonRuntimeObject
        {
            _full.TryGetValue(stamp, out var found);
            obj = found as T;
            return obj != null;
        }
        
        #endregion

        public void Log(object source, string message, MonLogEventType type)
        {
            _context.Log(source, message, type);
        }

        /// <summary>
        /// The root cannot be detached or given a parent.
        /// </summary>
        public override void DetachFromParent(MonPipelineParameters @params)
        {
            throw new NotSupportedException();
        }

        public override void SetParent(IMonRuntimeHierarchy newParent)
        {
            throw new NotSupportedException();
        }

        public override void SavePreviousSnapshot()
        {
            return;
        }

        public object SyncRoot => _context.SyncRoot;
        public MonRuntimeOptions Options { get; }
        
        /// <summary>
        /// The isolated test in ResolveHierarchyAttachHelper stops its upward walk at this node.
        /// </summary>
        public override bool IsRoot => true;

        #region shortcuts

        /// <summary>
        /// Each shortcut walks its path on every access. It returns null when the manager is absent
        /// or has a different type.
        /// </summary>
        public IMonRuntimeOpcUaManager OpcUaManager
        {
            get
            {
                TryFindObject(_opcUaManagerPath, out IMonRuntimeOpcUaManager manager);
                return manager;
            }
        }

        public MonRuntimeServerManager ServerManager
        {
            get
            {
                TryFindObject(_serverManagerPath, out MonRuntimeServerManager manager);
                return manager;
            }
        }

        public MonRuntimeTagManager TagManager
        {
            get
            {
                TryFindObject(_tagManagerPath, out MonRuntimeTagManager manager);
                return manager;
            }
        }

        public MonRuntimeDeviceManager DeviceManager
        {
            get
            {
                TryFindObject(_deviceManagerPath, out MonRuntimeDeviceManager manager);
                return manager;
            }
        }

        public MonRuntimeTimeSeriesManager TimeSeriesManager
        {
            get
            {
                TryFindObject(_timeSeriesManagerPath, out MonRuntimeTimeSeriesManager manager);
                return manager;
            }
        }

        /// <summary>
        /// Null until Run creates it.
        /// </summary>
        public MonTaskDispatcher TaskDispatcher { get; private set; }

        public MonRuntimeScriptManager ScriptManager
        {
            get
            {
                TryFindObject(_scriptManagerPath, out MonRuntimeScriptManager manager);
                return manager;
            }
        }

        public MonRuntimeStoreManager StoreManager
        {
            get
            {
                TryFindObject(_storeManagerPath, out MonRuntimeStoreManager manager);
                return manager;
            }
        }

        #endregion

        public MonLicenseManager LicenseManager { get; }
        
        private void OnPrintMessage(object sender, MonPrintMessageEventArgs e)
        {
            Log(LicenseManager, e.Message, e.Severity);
        }
    }
}
