/*
 * Abstract base for legacy grouped history readers. It keeps the historian, unsubscribes from the
 * historian's AfterDead event when that event fires, and returns queued-task info per task type.
 */
using System;
using System.Collections.Specialized;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Runtime.History;
using Briretec.Mos.Core.Runtime.TaskDispatcher;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Stores.Runtime.Common.History
{
	public abstract class MonLegacyHistoryReader<TItem, TAddress> : MonAggregatedHistoryGroupReader<MonTagsetKeyCollection, MonUnit, TItem, TAddress>, IMonTaskProducer where TItem : MonFixedHistoryItem<TAddress> where TAddress : IMonHistoryAddressPrototype
	{
        protected MonLegacyHistoryReader(IMonRuntimeHistorian historian) : base(historian)
        {
	        Historian = historian;
	        // The handler removes itself, so the subscription lasts until the historian's first
	        // AfterDead event. An override that skips the base call leaves the reader subscribed.
	        historian.AfterDead += RuntimeOnAfterDead;
        }

        public MonQueuedTaskInfo GetQueuedTaskInfo<T>()
	        where T : IMonQueuedTaskBase
        {
	        return GetQueuedTaskInfo(typeof(T));
        }

        private HybridDictionary _taskInfoDictionary;

        public MonQueuedTaskInfo GetQueuedTaskInfo(Type taskType)
        {
	        // The dictionary is created on first use and is keyed by task type.
	        if (_taskInfoDictionary == null)
	        {
		        _taskInfoDictionary = new HybridDictionary();
	        }

	        return MonCollectionUtils.GetOrAddNew<Type, MonQueuedTaskInfo>(_taskInfoDictionary, taskType, new MonQueuedTaskInfo());
		}

        protected virtual void RuntimeOnAfterDead(object sender, EventArgs e)
        {
	        Historian.AfterDead -= RuntimeOnAfterDead;
        }

		public IMonRuntimeHistorian Historian { get; }
	}
}
