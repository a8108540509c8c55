/*
 * Base for history readers that ties each reader to a historian and keeps one queued-task info per
 * task type. The constructor stores the historian, rejecting null, and subscribes to its AfterDead
 * event. The handler removes that subscription again, so the reader stops listening once the
 * historian dies. Task infos are kept in a dictionary that is created on first lookup and keyed by
 * task type.
 */
using System;
using System.Collections.Specialized;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Runtime.History;
using Briretec.Mos.Core.Runtime.TaskDispatcher;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Stores.Runtime.Common.History
{
    public abstract class MonHistoryReaderBase : IMonTaskProducer
    {
        /// <summary>
        /// Stays null until the first GetQueuedTaskInfo call, so a reader that never asks for task
        /// info allocates no dictionary.
        /// </summary>
        private HybridDictionary _taskInfoDictionary;

        // *******************************************************************************************

        protected MonHistoryReaderBase(IMonRuntimeHistorian historian)
        {
            Historian = historian ?? throw new ArgumentNullException(nameof(historian));

            // Removed again in RuntimeOnAfterDead; an override that does not call the base method
            // keeps this subscription.
            historian.AfterDead += RuntimeOnAfterDead;
        }

        // *******************************************************************************************

        protected virtual void RuntimeOnAfterDead(object sender, EventArgs e)
        {
            Historian.AfterDead -= RuntimeOnAfterDead;
        }

        // *******************************************************************************************

        public IMonRuntimeHistorian Historian { get; }

        // *******************************************************************************************

        public MonQueuedTaskInfo GetQueuedTaskInfo<T>() where T : IMonQueuedTaskBase
        {
            // Uses the same typeof(T) key as the Type overload, so both overloads find the same
            // entry.
            return GetQueuedTaskInfo(typeof(T));
        }

        // *******************************************************************************************

        public MonQueuedTaskInfo GetQueuedTaskInfo(Type taskType)
        {
            if (_taskInfoDictionary == null)
                _taskInfoDictionary = new HybridDictionary();

            return _taskInfoDictionary.GetOrAddNew(taskType, new MonQueuedTaskInfo());
        }

        // *******************************************************************************************
    }
}
