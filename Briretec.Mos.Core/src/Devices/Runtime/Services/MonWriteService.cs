/*
 * Queues write jobs for a device and turns them into driver writes during the device's cycle.
 * Callers add jobs through ExecuteCommand or WriteMultipleTags. Both check the device stage under
 * Owner.StageLock before putting the job on one shared concurrent queue. CommonActionAsync takes
 * up to a per-loop limit of jobs, splits each job into blocks according to the write mode, and
 * passes each block to the abstract driver methods. Blocks that must wait for a later outcome are
 * returned as await items and finished in CheckCompletedAsyncJobs. InactiveAction and RestoreCore
 * empty the queue and finalize any jobs left in it with bad statuses.
 */
using Briretec.Common.Infrastructure.Errors;
using Briretec.Common.Utils;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.Devices.Runtime.Helpers;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.Tags.Runtime;
using Briretec.Mos.Core.Utils;
using MoreLinq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Briretec.Mos.Core.Devices.Runtime.Services
{
    /// <summary>
    /// Provides a base class for a write memory driver.
    /// </summary>
    public abstract class MonWriteService<TDriver, TDevice, TGroupKey, TBaseAddress> : MonCycleService<TDevice>, 
        IMonAsyncJobConsumer, IMonWriteService<TBaseAddress>, IMonCommonActionProducer
        where TDriver : IMonDriverBundle<MonScanBufferItem>
        where TDevice : IMonDevicePrototype
        where TBaseAddress : IMonDataAddressPrototype
    {
        /// <summary>
        /// Fallback job limit for one CommonActionAsync call, used when the cycle prototype's
        /// WritesPerOneLoop is zero or negative.
        /// </summary>
        private const int    DEFAULT_WRITES_PER_ONE_LOOP = 10;

        /// <summary>
        /// Shared between caller threads, which enqueue under Owner.StageLock, and the cycle, which
        /// dequeues without that lock. The concurrent queue makes both sides work without further
        /// locking.
        /// </summary>
        private readonly ConcurrentQueue<IMonWriteJob> _writeQueue;

        /// <summary>
        /// Occurs when a block of addresses has been completed.
        /// </summary>
        public event EventHandler<MonBlockWriteCompletedEventArgs> BlockWritingCompleted;

        /// <summary>
        /// Initializes a new instance of the <see cref="MonWriteService{TDriver, TDevice, TGroupKey, TBaseAddress}"/> class.
        /// Write service base constructor
        /// </summary>
        /// <param name="owner">Represents the owner of the service.</param>
        protected MonWriteService(IMonRuntimeDevice<TDevice> owner) 
            : base(owner)
        {
            // The queue is created once per service and never replaced, so every path that drains
            // it sees the same jobs.
            _writeQueue = new ConcurrentQueue<IMonWriteJob>();
        }

        /// <summary>
        /// Common algorithm that finalizes jobs
        /// </summary>
        private static void FinalizeJobUtil(IMonRuntimeDeviceBase owner, MonRestoreJobHandler handler, IMonWriteJob job, MonRuntimeValueStatus defaultStatus,
            Exception defaultError)
        {
            // One timestamp is taken up front so every result filled here carries the same time.
            var now = DateTime.UtcNow;
            // With no handler, every result of the job is set to the default status and error in
            // one step.
            if (handler == null) {
                job.SetResults(defaultStatus, now, defaultError);
            } else {
                // The handler may fill only some results. Any entry it leaves null is then given
                // the default status, without an error, so no item is left unresolved.
                handler(job);
                for(var i = 0; i < job.Results.Length; i++) {
                    if (job.Results[i] == null) {
                        job.SetCertainResult(i, defaultStatus, now);
                    }
                }
            }
            // The callback is always invoked with the reset flag, so the job finishes at once
            // whatever countdown its blocks would otherwise need.
            job.InvokeCallback(owner, true);
        }

        /// <summary>
        /// See super
        /// </summary>
        public void InactiveAction()
        {
            // Used when the service goes inactive. Each queued job is finalized with the owner's
            // default bad-communication status and a not-connected error, unless
            // InactiveJobHandler sets its own results.
            var defaultStatus = Owner.DefaultBadCommStatus;
            var defaultError = new InvalidOperationException(Resources.Error_MonRuntimeDeviceBase_DeviceNotConnected);

            // TryDequeue keeps draining until the queue is empty, including jobs enqueued while
            // this loop runs.
            while(_writeQueue.TryDequeue(out var job)) {
                FinalizeJobUtil(Owner, InactiveJobHandler, job, defaultStatus, defaultError);
            }
        }

        /// <summary>
        /// See super
        /// </summary>
        protected override void RestoreCore(MonRuntimeValueStatus causeOfRestore)
        {
            // The base restore runs first. Queued jobs are finalized afterwards with a status
            // derived from the cause of the restore.
            base.RestoreCore(causeOfRestore);

            // The restore cause is translated into a status, falling back to the owner's default
            // bad-communication status.
            var defaultStatus = MonDeviceUtils.TranslateCauseOfRestore(causeOfRestore, Owner.DefaultBadCommStatus);
            var defaultError = new InvalidOperationException(Resources.Error_MonRuntimeDeviceBase_DeviceNotConnected);

            while(_writeQueue.TryDequeue(out var job)) {
                // RestoreJobHandler, if a subclass set one, gets the first chance to set results
                // for each job.
                FinalizeJobUtil(Owner, RestoreJobHandler, job, defaultStatus, defaultError);
            }
        }

        /// <summary>
        /// Specific write algorithm for this thread, built depending upon user configuration.
        /// </summary>
        protected virtual MonWriteMode? ActualWriteOptimization => null;

        /// <summary>
        /// Converts the job items to the final blocks.
        /// </summary>
        /// <param name="job">the whole job.</param>
        /// <param name="driver">specific driver.</param>
        /// <param name="prototype">prototype object.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        private IList<IMonWriteBlock> BuildWriteBlocks(IMonWriteJob job, TDriver driver, TDevice prototype, CancellationToken cancellationToken)
        {
            // A non-null ActualWriteOptimization from a subclass takes precedence over the
            // prototype's configured WriteMode. The base returns null, so the prototype decides.
            var writeMode = ActualWriteOptimization ?? prototype.WriteMode;
            // Any write mode other than Default or Batch throws here. CommonActionAsync does not
            // catch this exception type around block building.
            IList<IMonWriteBlock> blockList = writeMode switch
            {
                MonWriteMode.Default => BuildDefaultWriteBlocks(job, driver, prototype, cancellationToken),
                MonWriteMode.Batch => BuildCustomWriteBlocks(job, driver, prototype, cancellationToken),
                _ => throw new ArgumentOutOfRangeException()
            };
            // The job's countdown is raised once for each block after the first. For example,
            // three blocks raise it twice, so each block can count down when its callback runs.
            blockList.Skip(1).ForEach(_ => job.IncreaseCountdown());
            return blockList;
        }

        /// <summary>
        /// Converts the job items to the final blocks.
        /// </summary>
        /// <param name="job">the whole job.</param>
        /// <param name="driver">specific driver.</param>
        /// <param name="prototype">prototype object.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        protected IMonWriteBlock[] BuildDefaultWriteBlocks(IMonWriteJob job, TDriver driver, TDevice prototype, CancellationToken cancellationToken)
        {
            // One block per job value. A job with five values yields five single-item blocks.
            var blockList = new IMonWriteBlock[job.Values.Length];
            // The job's concrete type decides which block type is built. Both casts are made once,
            // outside the loop.
            var tagJob = job as MonTagWriteJob<TBaseAddress>;
            var commandJob = job as MonCommandWriteJob;
            for (var i = 0; i < job.Values.Length; i++)
            {
                // A one-element index array is shared by every middleman for item i, so the value,
                // result, timestamp and address views of a block all point at the same position in
                // the job's arrays.
                var index = new[]{i};
                var value = new MonArrayMiddleman<object>(job.Values, index);
                var result = new MonArrayMiddleman<MonRuntimeValueStatus>(job.Results, index);
                var stamp = new MonArrayMiddleman<DateTime>(job.Timestamps, index);
                
                MonWriteBlock block;
                if (tagJob != null) 
                {
                    var address = new MonArrayMiddleman<TBaseAddress>(tagJob.Addresses, index);
                    // The default mode does no grouping, so the group key is left as
                    // default(TGroupKey).
                    block = new MonTagWriteBlock<TGroupKey, TBaseAddress>(job:        job, 
                                                                          key:        default,
                                                                          updateRate: tagJob.UpdateRate,
                                                                          values:     value, 
                                                                          addresses:  address, 
                                                                          results:    result, 
                                                                          timestamps: stamp);
                } 
                else if (commandJob != null) 
                {
                    block = new MonCommandWriteBlock(job: job, 
                                                     values: value, 
                                                     results: result, 
                                                     timestamps: stamp, 
                                                     command: commandJob.Command);
                } 
                else 
                {
                    // A job that is neither a tag job nor a command job aborts block building with
                    // an exception, and any blocks already made are discarded.
                    throw new SomethingWentWrongException("Job item is not supported");
                }
                blockList[i] = block;
            }
            return blockList;
        }

        /// <summary>
        /// Can be overridden by inherited classes. Converts the job items to the final blocks.
        /// </summary>
        /// <param name="job">the whole job.</param>
        /// <param name="driver">specific driver.</param>
        /// <param name="prototype">prototype object.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        protected virtual IList<IMonWriteBlock> BuildCustomWriteBlocks(IMonWriteJob job, TDriver driver, TDevice prototype, CancellationToken cancellationToken)
        {
            // Batch mode falls back to one block per item unless a subclass overrides this method
            // to group items.
            return BuildDefaultWriteBlocks(job, driver, prototype, cancellationToken);
        }

        /// <summary>
        /// The common algorithm for executing external commands.
        /// </summary>
        protected async Task ExecuteCommandAsync(TDriver driver, MonCommandWriteBlock block, MonAwaitExecutionItem awaitingItem, CancellationToken cancellationToken)
        {
            // A demand-poll command is not sent to the driver. It triggers the next poll of the
            // obtain service and marks the block as awaiting execution, so its outcome is reported
            // later.
            if (block.Command is MonRuntimeDemandPollProperty) {
                if (CyclePrototype.PollingMode != MonPollingMode.OnDemand) {
                    // This exception is caught in CommonActionAsync, which fails this block and
                    // every block after it in the job.
                    throw new MonWriteJobFailedException("The manual polling command can only be run in on-demand mode.", MonMosUtils.InvalidStatus);
                }
                var pollService = Owner.GetService<IMonObtainServiceBase>();
                // Setting AwaitExecution makes ThrowOrWriteAsync return an await item instead of
                // completing the block at once.
                block.AwaitExecution = true;
                pollService.PollNext();
            } else {
                // Every other command goes to the subclass's driver-specific implementation.
                await ExecuteCommandCoreAsync(driver, block, awaitingItem, cancellationToken).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// See super
        /// </summary>
        public IMonWriteJobSignal ExecuteCommand(MonWriteJobCompletedCallback<MonCommandWriteJobCompletedArgs> callback, object value, MonRuntimeCommandProperty command)
        {
            // Assigned inside the lock but used after it, so the signal is requested only after
            // the stage lock is released.
            MonCommandWriteJob job;

            var @params = new[] {value};
            var timestamps = new[] {DateTime.UtcNow};

            // The stage check and the enqueue happen under the same lock, so a job cannot be
            // queued after a stage change has drained the queue.
            lock(Owner.StageLock)
            {
                // When the device is not running, the callback is invoked synchronously on the
                // calling thread with the default bad-communication status, and no signal is
                // returned.
                if (MonMosUtils.IsRunning(Owner.CurrentStage) == false)
                {
                    var results = new[] {Owner.DefaultBadCommStatus};
                    callback(new MonCommandWriteJobCompletedArgs(Owner, results, timestamps, @params));
                    return null;
                }
                // An exclusive command must acquire its own lock. If it is already held, the call
                // fails with BadWaitingForResponse instead of queueing a second run.
                if (command.Exclusive && command.Lock() == false)
                {
                    var msg = $"Command '{command.DisplayName}' is already running";
                    Owner.Log(msg, MonLogEventType.Error);

                    var results = new MonRuntimeValueStatus[] {MonValueStatus.BadWaitingForResponse};
                    callback(new MonCommandWriteJobCompletedArgs(Owner, results, timestamps, @params));
                    return null;
                }

                // The job holds the one-element parameter array. Its timestamp array is used only
                // on the early-failure paths above.
                job = new MonCommandWriteJob(callback, command, @params);
                _writeQueue.Enqueue(job);
            }
            return job.GetSignal();
        }

        /// <summary>
        /// The common validation algorithm before conversion
        /// </summary>
        private MonValidationResult Validate(MonRuntimeTag tag, TBaseAddress address, object value)
        {
            // Both tag states are read first, so every failure result below is built from the
            // tag's current final state and keeps its timestamp.
            tag.GetValueState(out var finalState);

            tag.GetKnownState(MonRuntimeStateType.Current, out MonTagPrototype currentState);

            // Checks run in a fixed order: channel initialized, value not null, address present,
            // write right, conversion, then the optional address validator. The first failure
            // decides the result.
            if (Owner.Gcs.Initialized == false) 
            {
                var ex = new InvalidOperationException("Channel has not been initialized yet");
                var state = MonFinalValueState.From(finalState, MonValueStatus.Bad, MonValueStatus.Bad, finalState.UtcTime, ex);
                // Early failures keep no address. Failures from the write-right check onward carry
                // the address along.
                return new MonValidationResult(false, state, default, default, default);
            }

            if (value == null)
            {
                var ex = new InvalidCastException(string.Format(Resources.Error_Common_Cant_Be_Null, nameof(value)));
                var state = MonFinalValueState.From(finalState, MonValueStatus.Bad, MonValueStatus.Bad, finalState.UtcTime, ex);
                return new MonValidationResult(false, state, default, default, default);
            }

            if (address == null)
            {
                var ex = new NotSupportedException(Resources.Error_MonRuntimeTag_WriteValue_DataAddressIsNotSpecified);
                var state = MonFinalValueState.From(finalState, MonValueStatus.Bad, MonValueStatus.Bad, finalState.UtcTime, ex);
                return new MonValidationResult(false, state, default, default, default);
            }
            
            // Write permission is taken from the tag's current known state, not from its final
            // value state.
            if (!currentState.AccessRights.HasFlag(MonTagAccessRights.Write))
            {
                var state = MonFinalValueState.From(finalState, MonValueStatus.BadNotWritable, MonValueStatus.BadNotWritable);
                return new MonValidationResult(false, state, address, default, default);
            }

            // The input is converted toward the tag's origin type through the tag's current
            // converter, starting from a Good status. A non-good status from the conversion
            // rejects the write.
            var convertedValue = MonRawValueState.ToOrigin(tag.DataType, tag.OriginType, tag.GetCurrentValueConverter(), tag.Strict, value, MonValueStatus.Good);

            if (convertedValue.Status.IsGood() == false)
            {
                var state = MonFinalValueState.From(finalState, convertedValue.OriginalStatus, convertedValue.Status);
                return new MonValidationResult(false, state, address, default, default);
            }

            // The value is converted to the tag's own data type. Together with the origin-type raw
            // value, both forms are kept for the write job and the later tag update.
            var convertedValueBack = tag.DataType.ConvertValueFrom(value, tag.Strict);
            
            var raw = convertedValue.Value;

            // The address validator service is optional. Without one, any address that passed the
            // checks above is accepted.
            var validatorService = Owner.GetService<IMonAddressValidationService<TBaseAddress>>();
            
            if (validatorService != null)
            {
                if (validatorService.IsValid(address, out Exception exception))
                {
                    // In the constructor call, the data-type value fills InputValue and the raw
                    // origin value fills ConvertedBackValue.
                    return new MonValidationResult(true, null, address, convertedValueBack, raw);
                }
                else
                {
                    // A rejected address gets BadInvalidState with the validator's exception and
                    // the current time, not the tag's timestamp.
                    var state = MonFinalValueState.From(finalState, MonValueStatus.BadInvalidState, MonValueStatus.BadInvalidState, DateTime.UtcNow, exception);
                    return new MonValidationResult(false, state, address, convertedValueBack, raw);
                }
            }
            
            return new MonValidationResult(true, null, address, convertedValueBack, raw);
        }

        /// <summary>
        /// See super
        /// </summary>
        public MonFinalValueState[] WriteMultipleTags(IEnumerable<MonRuntimeTag> tags, IEnumerable<IMonDataAddressPrototype> addresses, IEnumerable<object> values,
                                                      uint updateRate)
        {
            // Only tags and values are null-checked and compared by count. Addresses are paired
            // with tags by Zip.
            if (tags == null) {
                throw new ArgumentNullException(nameof(tags));
            }
            if (values == null) {
                throw new ArgumentNullException(nameof(values));
            }
            if (tags.CompareCount(values) != 0) {
                throw new ArgumentException(nameof(values));
            }

            // Each tag is paired with its address and value, and each triple is validated. An
            // address that is not a TBaseAddress becomes default, which Validate rejects as
            // missing.
            var validated = tags
                .Zip(addresses)
                .Zip(values)
                .Select(itm =>
                    {
                        var (item, obj) = itm;
                        var (tag, dataPoint) = item;
                        // The pattern match filters by type, so an address of another prototype
                        // type is treated as absent.
                        var address = dataPoint is TBaseAddress objAddress ? objAddress : default;
                        return Validate(tag: tag, address: address, value: obj);
                    })
                .ToArray();

            var results  = new MonFinalValueState[validated.Length];
            // Counts the entries still waiting for a result. It starts at the total and drops by
            // one for each item that failed validation.
            var notEmpty = results.Length;

            // try to stop the operation as soon as possible
            for (var i = 0; i < validated.Length; i++) {
                var item = validated[i];
                if (item.IsWritable) {
                    continue;
                }
                results[i] = item.State;
                notEmpty -= 1;
            }
            // When every item fails validation, the method returns without queueing a job or
            // taking the stage lock.
            if (notEmpty == 0) {
                return results;
            }

            MonTagWriteJob<TBaseAddress> writeJob;

            lock(Owner.StageLock)
            {
                // With the device not running, only the items that passed validation are given the
                // default bad-communication status. Earlier validation failures keep their own
                // states.
                if (MonMosUtils.IsRunning(Owner.CurrentStage) == false)
                {
                    var i = 0;
                    foreach(var tag in tags) {
                        if (results[i] == null) {
                            tag.GetValueState(out var xstate);
                            var newStatus = MonFinalValueState.From(xstate, Owner.DefaultBadCommStatus, Owner.DefaultBadCommStatus);
                            results[i] = newStatus;
                        }
                        i += 1;
                    }
                    return results;
                }
                // Only writable items go into the job, in their original order. Address and value
                // arrays therefore line up by position.
                var addressArray = validated.Where(x => x.IsWritable).Select(x => x.Address).ToArray();
                var valueArray   = validated.Where(x => x.IsWritable).Select(x => x.ConvertedBackValue).ToArray();

                // The callback maps job positions back to tag positions. i walks all tags, and l
                // advances only past the tags that were sent. For example, with tags A, B and C
                // where B failed validation, A gets job entry 0, B is skipped and C gets job entry
                // 1.
                writeJob = new MonTagWriteJob<TBaseAddress>(new MonWriteJobCompletedCallback<MonTagWriteJobCompletedArgs>(e => {
                    var l = 0;
                    var i = 0;
                    foreach (var tag in tags) {
                        if (results[i] == null) {
                            var wi = validated[i];
                            // The job reports the written raw value, while the validated data-type
                            // value is passed as the input. Status and timestamp come from the
                            // job's entry l.
                            var st = tag.SetValueAndRaiseWhenGood(e.Values[l], wi.InputValue, e.Results[l], e.Timestamps[l]);
                            results[i] = st;
                            l++;
                        }
                        i++;
                    }
                }), updateRate, valueArray, addressArray);

                _writeQueue.Enqueue(writeJob);
            }

            // The calling thread blocks until the job completes, so results are read only after
            // the wait. A null signal skips the wait.
            using (var sgn = writeJob.GetSignal()) {
                sgn?.WaitForCompletion();
            }

            return results;
        }

        /// <summary>
        /// Throws an exception according to a failure or schedules a command to run shortly.
        /// </summary>
        private async Task<MonAwaitExecutionItem> ThrowOrWriteAsync(IMonWriteBlock block, CancellationToken cancellationToken)
        {
            // The await item is created before the write and passed to the driver method. For most
            // blocks the base CreateAsyncJobStateCore returns null.
            var awaitItem = CreateAsyncJobState(block);
            // The channel service is looked up for every block, and the current driver is taken
            // from it at the moment of the write.
            IMonChannelService<TDriver> cs = Owner.Gcs.GetChannelService<TDriver>();
            
            if (block is MonTagWriteBlock<TGroupKey, TBaseAddress> tagBlock) {
                await WriteTagsCoreAsync(cs.CurrentDriver(), tagBlock, awaitItem, cancellationToken).ConfigureAwait(false);
            } 
            else if (block is MonCommandWriteBlock commandBlock) {
                await ExecuteCommandAsync(cs.CurrentDriver(), commandBlock, awaitItem, cancellationToken).ConfigureAwait(false);
            } 
            else {
                // Any block type other than tag or command blocks is rejected. CommonActionAsync
                // then treats this as a failure of that block.
                throw new SomethingWentWrongException("Job is not supported");
            }
            if (block.AwaitExecution == false) {
                //Needed to get a comm status
                if (block.HasErrors) {
                    // Errors recorded in the block count as bad responses and are logged, but they
                    // do not fail the other blocks of the job.
                    Owner.DiagnosticService.UpdateBadResponses();
                    var msg = MonWriteServiceUtils.GetBadResultMessage(block, null, null);
                    Owner.Log(msg, MonLogEventType.Error);
                } else {
                    Owner.DiagnosticService.SetCommunicationState(state: true);
                    Owner.DiagnosticService.UpdateGoodResponses();
                }
                BlockWritingCompleted?.Invoke(this, new MonBlockWriteCompletedEventArgs(block));
                // The completion event fires before the block's callback.
                block.InvokeCallback(Owner);
            } else {
                // An awaiting block is not completed here. Its parameter goes onto the await item,
                // and CheckCompletedAsyncJobs finishes the block later.
                awaitItem.Parameter = block.AwaitExecutionParameter;
                return awaitItem;
            }
            return null;
        }

        /// <summary>
        /// Complements the job with bad addresses
        /// </summary>
        private void SetResultsWhenJobFailed(IMonWriteJob job, IList<IMonWriteBlock> blocks, int blockIndex, MonRuntimeValueStatus status, Exception exception)
        {
            // A failure at the first block fails the whole job in one step and resets its
            // countdown. A later failure leaves the blocks already finished untouched.
            if (blockIndex == 0) {
                job.SetResults(status, DateTime.UtcNow, exception);
                job.InvokeCallback(Owner, resetCountdown: true);
            } else {
                // Only the failing block and the blocks after it are failed, each with its own
                // callback. For example, with four blocks and a failure at index 2, blocks 2 and 3
                // get the status.
                for (var k = blockIndex; k < blocks.Count; k += 1) {
                    var currentBlock = blocks[k];
                    currentBlock.SetResults(status, DateTime.UtcNow);
                    currentBlock.InvokeCallback(Owner);
                }
            }
            // The log message covers the whole block list, along with the exception.
            var msg = MonWriteServiceUtils.GetBadResultMessage(blocks, null, exception);
            Owner.Log(msg, MonLogEventType.Error);
        }

        /// <summary>
        /// See super
        /// </summary>
        public async Task<IEnumerable<MonAwaitExecutionItem>> CommonActionAsync(CancellationToken cancellationToken)
        {
            var cs                  = Owner.Gcs.GetChannelService<TDriver>();
            var acc                 = 0;
            // A positive prototype WritesPerOneLoop selects the virtual WritesPerOneLoop, which
            // subclasses may override. Zero or less selects 10.
            var maxWrites           = CyclePrototype.WritesPerOneLoop > 0 ? WritesPerOneLoop : DEFAULT_WRITES_PER_ONE_LOOP;
            // Stays null unless some block awaits execution, so a pass with only immediate writes
            // returns null.
            List<MonAwaitExecutionItem> asyncJobList = null;

            // The limit counts jobs, not blocks. acc rises only after a job's blocks were built.
            while (acc < maxWrites && _writeQueue.TryDequeue(out var job)) 
            {
                IList<IMonWriteBlock> blockList;
                try 
                {
                    blockList = BuildWriteBlocks(job, cs.CurrentDriver(), CyclePrototype, cancellationToken);
                    acc += 1;
                } 
                catch(OperationCanceledException ex) 
                {
                    // A cancelled token gives the default bad-communication status and is
                    // rethrown, which ends the pass. A cancellation not caused by this token gives
                    // the cancelled status and moves on to the next job.
                    var status = 
                        cancellationToken.IsCancellationRequested 
                            ? Owner.DefaultBadCommStatus 
                            : MonMosUtils.CancelledStatus;
                    job.SetResults(status, DateTime.UtcNow, ex);
                    // The job is finalized as a whole with a reset countdown, because no block
                    // callbacks will run for it.
                    job.InvokeCallback(Owner, resetCountdown: true);
                    cancellationToken.ThrowIfCancellationRequested();
                    continue;
                }
                for (var i = 0; i < blockList.Count; i += 1) 
                {
                    var block = blockList[i];
                    try 
                    {
                        // Checked before each block, so a cancellation stops between blocks and
                        // the remaining blocks are failed through SetResultsWhenJobFailed.
                        cancellationToken.ThrowIfCancellationRequested();
                        var item = await ThrowOrWriteAsync(block, cancellationToken).ConfigureAwait(false);
                        if (item != null) 
                        {
                            if (asyncJobList == null) {
                                asyncJobList = new List<MonAwaitExecutionItem>(1);
                            }
                            asyncJobList.Add(item);
                        }
                    } 
                    catch(OperationCanceledException ex) 
                    {
                        var status = 
                            cancellationToken.IsCancellationRequested 
                                ? Owner.DefaultBadCommStatus 
                                : MonMosUtils.CancelledStatus;
                        // Fails this block and those after it. The loop then rethrows if the token
                        // was cancelled, or breaks out to the next job.
                        SetResultsWhenJobFailed(job: job, blocks: blockList, blockIndex: i, status: status, exception: ex);
                        cancellationToken.ThrowIfCancellationRequested();
                        break;
                    } 
                    catch(MonWriteJobFailedException ex) 
                    {
                        Owner.DiagnosticService.UpdateBadResponses();
                        // The exception's own status fails this block and the rest of the job, and
                        // the pass continues with the next queued job.
                        SetResultsWhenJobFailed(job: job, blocks: blockList, blockIndex: i, status: ex.Status, exception: ex);
                        break;
                    } 
                    catch(Exception ex) 
                    {
                        // Other exceptions start as plain Bad. The interceptor decides whether
                        // they are communication failures.
                        var status = new MonRuntimeValueStatus(MonValueStatus.Bad);
                        Owner.DiagnosticService.UpdateBadResponses();
                        try 
                        {
                            // If the interceptor throws a communication exception, the channel is
                            // marked down, the rest of this job is failed, and the exception
                            // propagates out. Jobs still in the queue stay there.
                            Owner.PollReadWriteErrorInterceptor(ex);
                        } 
                        catch(MonCommunicationException ce) 
                        {
                            Owner.DiagnosticService.SetCommunicationState(state: false);
                            status = Owner.TranslateExceptionToStatus(ce);
                            SetResultsWhenJobFailed(job: job, blocks: blockList, blockIndex: i, status: status, exception: ex);
                            throw;
                        }
                        // A block-level failure only fails this one block, with its own status.
                        // Later blocks of the same job are still attempted.
                        if (ex is MonWriteBlockFailedException blockEx) {
                            status = blockEx.Status;
                        }
                        // The failed block is completed like a normal one: results, then the
                        // event, then the callback, then a log entry.
                        block.SetResults(status, DateTime.UtcNow);
                        BlockWritingCompleted?.Invoke(this, new MonBlockWriteCompletedEventArgs(block));
                        block.InvokeCallback(Owner);
                        var msg = MonWriteServiceUtils.GetBadResultMessage(block, null, exception: ex);
                        Owner.Log(msg, MonLogEventType.Error);
                    }
                }
            }
            return asyncJobList;
        }

        /// <summary>
        /// Initializes a new job and starts tracking it.
        /// </summary>
        protected virtual MonAwaitExecutionItem CreateAsyncJobStateCore(IMonWriteBlock origin)
        {
            // Default for non-demand-poll blocks: no await item, so the driver methods receive
            // null unless a subclass tracks the write.
            return null;
        }

        /// <summary>
        /// Initializes a new job and starts tracking it.
        /// </summary>
        protected MonAwaitExecutionItem CreateAsyncJobState(IMonWriteBlock origin)
        {
            // Demand-poll commands are always tracked, with the cycle's request timeout and an
            // uptime-based start in milliseconds.
            if (origin is IMonCommandWriteBlock commandBlock && commandBlock.Command is MonRuntimeDemandPollProperty) 
            {
                var executionTimeout = (uint) CyclePrototype.RequestTimeout;
                var startedAt        = MonDateTimeUtils.UptimeMilliseconds;
                return new MonAwaitExecutionItem(origin, false, executionTimeout, startedAt);
            }
            return CreateAsyncJobStateCore(origin);
        }

        /// <summary>
        /// See super
        /// </summary>
        public virtual void CheckCompletedAsyncJobs(IList<MonAwaitExecutionItem> readyList)
        {
            // All completed items in one call share the same timestamp.
            var now = DateTime.UtcNow;
            foreach (var completedItem in readyList) 
            {
                MonRuntimeValueStatus status = null;
                // An item without a result passes a null status to SetResults.
                if (completedItem.Result.HasValue) {
                    status = completedItem.Result.Value;
                }
                completedItem.Origin.SetResults(status, now);
                // The event is raised before the block's callback, in the same order as for blocks
                // completed at once.
                BlockWritingCompleted?.Invoke(this, new MonBlockWriteCompletedEventArgs(completedItem.Origin));
                completedItem.Origin.InvokeCallback(Owner);
            }
        }

        /// <summary>
        /// Do we have work to do?
        /// </summary>
        public bool HasQueuedJob => _writeQueue.Count > 0;
        
        /// <summary>
        /// Additional entity that contains <see cref="IsWritable"/>  flag
        /// </summary>
        protected class MonValidationResult
        {
            /// <summary>
            /// See super
            /// </summary>
            public MonValidationResult(bool isWritable, MonFinalValueState state, TBaseAddress address, object inputValue, object convertedBackValue)
            {
                // IsWritable decides whether the item goes into the write job. State is set only
                // for rejected items and is the result returned to the caller.
                IsWritable = isWritable;
                State = state;
                Address = address;
                InputValue = inputValue;
                ConvertedBackValue = convertedBackValue;
            }

            /// <summary>
            /// Decides if item can be written to remote host.
            /// Do not try to write value when object is invalid.
            /// </summary>
            public bool IsWritable { get; }

            /// <summary>
            /// Input value
            /// </summary>
            public object InputValue { get; }
            
            /// <summary>
            /// Prepared value
            /// </summary>
            public object ConvertedBackValue { get; }

            /// <summary>
            /// Has address
            /// </summary>
            public TBaseAddress Address { get; }
            
            /// <summary>
            /// Value meta information
            /// </summary>
            public MonFinalValueState State { get; }
        }
        
        /// <summary>
        /// An abstraction over a common job processing algorithm
        /// </summary>
        protected delegate void MonRestoreJobHandler(IMonWriteJob job);

        /// <summary>
        /// Specific driver
        /// </summary>
        protected abstract Task ExecuteCommandCoreAsync(TDriver driver, MonCommandWriteBlock block, MonAwaitExecutionItem awaitingItem, CancellationToken cancellationToken);
        
        /// <summary>
        /// Specific driver
        /// </summary>
        protected abstract Task WriteTagsCoreAsync(TDriver driver, MonTagWriteBlock<TGroupKey, TBaseAddress> block, MonAwaitExecutionItem awaitingItem, CancellationToken cancellationToken);

        /// <summary>
        /// The algorithm of job processing is different depending upon current stage.
        /// </summary>
        protected MonRestoreJobHandler RestoreJobHandler { get; set; }

        /// <summary>
        /// The algorithm of job processing is different depending upon current stage.
        /// </summary>
        protected MonRestoreJobHandler InactiveJobHandler { get; set; }

        /// <summary>
        /// Represents how many writes should be processed per one iteration.
        /// </summary>
        protected virtual int WritesPerOneLoop => CyclePrototype.WritesPerOneLoop;
    }
}
