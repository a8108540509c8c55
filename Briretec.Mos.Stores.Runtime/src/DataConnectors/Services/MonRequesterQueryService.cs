/*
 * Renders and caches query text from a Scriban template for a requester device. GetOrAddQueryText
 * parses the device's template text once and builds a SQL or REST entry from the options. It
 * renders that entry and can keep the entry and text under origin and operation, reusing them
 * until the stage object changes or a refresh is asked for. ApplyChanges lets a subclass compare
 * the current prototypes with a saved snapshot and drop the template, the entries, or both. One
 * lock guards the template, cache and snapshot in all three public methods.
 */
using System.Text;
using System;
using System.Collections.Generic;
using System.Threading;
using Scriban;
using Briretec.Common.Utils;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Core.ObjectModel.Collections;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Stores.DataConnectors;
using Briretec.Mos.Stores.DataConnectors.Addresses;
using Briretec.Mos.Stores.Runtime.Properties;

namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
    /// <summary>
    /// Sent for a freshly rendered query. Query is the same builder that goes back to the caller
    /// and, when caching is on, into the cache.
    /// </summary>
    public class MonColumnarQueryUpdatedArgs : EventArgs
    {
        public MonColumnarQueryUpdatedArgs(object origin, string operation, bool isAligned, IMonAbstractRequesterPrototype prototype, StringBuilder query)
        {
            Origin = origin;
            Operation = operation;
            IsAligned = isAligned;
            Prototype = prototype;
            Query = query;
        }

        public object Origin { get; }

        public string Operation { get; }

        public bool IsAligned { get; }

        public IMonAbstractRequesterPrototype Prototype { get; }

        public StringBuilder Query { get; }
    }

    public class MonRestRequestIndexedItem : IMonIndexInfoProvider
    {
        public MonRestRequestIndexedItem(string key, string value, bool isContent)
        {
            Key = key;
            Value = value;
            IsContent = isContent;
        }

        /// <summary>
        /// One storage for the item's life, so the collections find the indices they set.
        /// </summary>
        IMonIndexInfo IMonIndexInfoProvider.Index { get; } = new MonHybridIndexInfo(1);

        public override string ToString()
        {
            return "Key: " + Key + ", Value: " + Value;
        }

        public string Key { get;  }

        public string Value { get; set; }

        public bool IsContent { get; }
    }

    /// <summary>
    /// GetOrAddQueryText compares stages by reference, so two instances with the same Label still
    /// count as different and cause a re-render.
    /// </summary>
    public class MonStageInfo
    {
        public MonStageInfo(string label)
        {
            Label = label;
        }

        public virtual string Label { get; }
    }
}

namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
    public abstract class MonRequesterQueryService<TDevice> :
        MonCycleService<TDevice>, IMonRequesterQueryService
        where TDevice : IMonAbstractRequesterPrototype
    {
        public const int ServicePriority = -100;

        protected MonRequesterQueryService(IMonRuntimeDevice<TDevice> owner) :
            base(owner)
        {
            _entryCache =
                new Dictionary<(object, string), MonEntryInfo>();
        }

        /// <summary>
        /// The first call has no snapshot, so the template and the entries both go; after that the
        /// subclass decides. Dropping the template also drops the entries, since they were rendered
        /// from it. The snapshot is renewed only when something was dropped, so later calls keep
        /// comparing against the state at the last drop.
        /// </summary>
        public void ApplyChanges(CancellationToken cancellationToken)
        {
            lock (_cacheLock)
            {
                bool dropTemplate;
                bool dropEntries;

                if (_savedConnectorPrototype is null)
                {
                    dropTemplate = true;
                    dropEntries = true;
                }
                else
                    ShouldDropCacheCore(_savedChannelPrototype, _savedConnectorPrototype, out dropTemplate, out dropEntries);

                if (dropTemplate)
                {
                    _lastTemplate = null;
                    _entryCache = new Dictionary<(object, string), MonEntryInfo>();
                }
                else if (dropEntries)
                {
                    _entryCache = new Dictionary<(object, string), MonEntryInfo>();
                }

                if (dropTemplate || dropEntries)
                {
                    _savedChannelPrototype = Owner.Gcs.ChannelPrototype<IMonAbstractConnectorChannelPrototype>();
                    _savedConnectorPrototype = CyclePrototype;
                }
            }
        }

        /// <summary>
        /// The subclass compares the saved prototypes with the current ones. dropTemplate true
        /// clears the template and the entries; dropEntries true clears only the entries.
        /// </summary>
        protected abstract void ShouldDropCacheCore(IMonAbstractConnectorChannelPrototype savedChannel, TDevice savedConnector,
            out bool dropTemplate, out bool dropEntries);

        private TDevice _savedConnectorPrototype;
        private IMonAbstractConnectorChannelPrototype _savedChannelPrototype;

        /// <summary>
        /// Parsed from the text for whichever operation is asked for first, then reused for every
        /// operation until ApplyChanges drops it.
        /// </summary>
        private Template _lastTemplate;

        /// <summary>
        /// The origin half of the key uses the origin's own equality, so distinct objects that
        /// compare equal share one entry.
        /// </summary>
        private Dictionary<(object, string), MonEntryInfo> _entryCache;

        /// <summary>
        /// Takes a pooled context and pushes the entry as the global object so the template
        /// resolves names against it. BeforeRender runs just before rendering, and the context then
        /// goes back to the pool. Each call wraps the result in a new builder.
        /// </summary>
        private StringBuilder RenderText(Template template, IMonScribanEntryBase<MonScribanContextBase> entry)
        {
            if (template is null)
            {
                throw new ArgumentNullException(nameof(template));
            }
            if (entry is null)
            {
                throw new ArgumentNullException(nameof(entry));
            }

            MonRuntimeOptions options = Owner.RuntimeContext.Options;

            MonTemplateContext context = MonTemplateContext.GetContextPool(options).Get();

            context.PushGlobal(entry);

            entry.BeforeRender();

            string result = template.Render(context);

            MonTemplateContext.GetContextPool(options).Return(context);

            return new StringBuilder(result);
        }

        protected abstract string GetTemplateText(TDevice proto, string operation);

        /// <summary>
        /// Example: a first call with cacheEntry true renders, stores and raises the event. A
        /// second call with the same stage instance and refreshQuery false returns the stored
        /// builder as is. A call with a new stage instance renders again. With cacheEntry false
        /// every call renders afresh.
        /// </summary>
        public (StringBuilder builder, IEnumerable<IMonTemplateOutputParameter> parameters) GetOrAddQueryText(object cacheOrigin, MonQueryOptionsBase options, MonStageInfo stageInfo, bool cacheEntry, bool refreshQuery)
        {
            lock (_cacheLock)
            {
                if (_lastTemplate is null)
                {
                    var templateText = GetTemplateText(CyclePrototype, options.Operation);

                    _lastTemplate = Template.Parse(templateText);

                    string message = string.Format(Resources.QueryService_QueryTemplateWasSuccGenerater, options.Operation);

                    Owner.Log(message, MonLogEventType.Debug);

                    // The repeated call finds the template set; the lock is reentrant for the same
                    // thread, so it does not block.
                    return GetOrAddQueryText(cacheOrigin, options, stageInfo, cacheEntry, refreshQuery);
                }

                if (!_entryCache.TryGetValue((cacheOrigin, options.Operation), out var val))
                {
                    var connectorObtainService = Owner.GetService<IMonConnectorObtainService>();

                    var parameterConverterService = Owner.GetService<IMonParameterConverterService>();

                    IMonScribanEntryBase<MonScribanContextBase> entry;

                    if (options is MonSqlQueryOptions sqlOptions)
                    {
                        entry = new MonSqlScribanEntry((IMonSqlRequesterPrototype)CyclePrototype, sqlOptions, connectorObtainService, parameterConverterService);
                    }
                    else if (options is MonRestRequestOptions restOptions)
                    {
                        entry = new MonScribanRestEntry((IMonRestRequesterPrototype)CyclePrototype, restOptions, connectorObtainService);
                    }
                    else
                    {
                        throw new ArgumentOutOfRangeException(nameof(options));
                    }

                    entry.SetStage(stageInfo);

                    var textBuilder = RenderText(_lastTemplate, entry);

                    if (cacheEntry)
                    {
                        var key = (cacheOrigin, operation: options.Operation);
                        // A duplicate key cannot occur: the lookup just missed and the lock is
                        // still held.
                        _entryCache.Add(key, new MonEntryInfo(entry, textBuilder));
                    }

                    // Both option types handled above derive from the columnar options, so every
                    // fresh render reaches this point. Handlers run while the lock is held, and
                    // re-renders of cached entries raise nothing.
                    if (options is MonColumnarQueryOptions colOptions)
                    {
                        var args = new MonColumnarQueryUpdatedArgs(cacheOrigin, options.Operation,
                            colOptions.Groups.IsAligned, CyclePrototype, textBuilder);

                        ColumnarQueryUpdated?.Invoke(this, args);
                    }

                    return (textBuilder, entry.GetOutputParameters());
                }
                
                MonStageInfo? currentStage = val.Entry.GetStage();

                val.Entry.SetStage(stageInfo);

                // A re-render replaces the stored builder, so builders handed out earlier keep the
                // old text.
                if(refreshQuery || !ReferenceEquals(stageInfo, currentStage))
                {
                    val.Query = RenderText(_lastTemplate, val.Entry);
                }

                return (val.Query, val.Entry.GetOutputParameters());
            }
        }

        private readonly object _cacheLock = new object();

        /// <summary>
        /// The next GetOrAddQueryText for this key renders again; a missing key is ignored.
        /// </summary>
        public void RemoveEntryFromCache(object origin, string operation)
        {
            lock (_cacheLock)
            {
                _entryCache.Remove((origin, operation));
            }
        }
        private class MonEntryInfo
        {
            public MonEntryInfo(IMonScribanEntryBase<MonScribanContextBase> entry, StringBuilder query)
            {
                Entry = entry;
                Query = query;
            }

            public IMonScribanEntryBase<MonScribanContextBase> Entry { get; }

            public StringBuilder Query { get; set; }
        }

        public event EventHandler<MonColumnarQueryUpdatedArgs> ColumnarQueryUpdated;

        public override int Priority => ServicePriority;
    }
}
