/*
 * Converts tracked object trees to JSON slot items and rebuilds a nested configuration from such
 * items. Decomposition walks the given tracking objects and serializes each one that is selected
 * into its own MemoryStream, using a resolver chosen by direction. Dead objects and their branches
 * go into a separate list, and a per-object ComposerStep marker stops repeat visits until it is
 * reset at the end. Composition gathers every slot from each buffer section of the "ot" root and
 * keys it by stamp. It places the fixed head objects under named properties and then replaces
 * "$loc" placeholders with the objects they reference. Deserialize turns the composed object into
 * MonObjectTreeInfo through resolvers that share one dictionary of objects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Briretec.Common.Infrastructure.Errors;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Json;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.OpcUa;
using Briretec.Mos.Core.Scripts;
using Briretec.Mos.Core.Security;
using Briretec.Mos.Core.ServerManagement;
using Briretec.Mos.Core.Stores;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.TimeSeries;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace Briretec.Mos.Core.DataModel.Composer
{
    public class MonJsonDataComposer
    {
        /// <summary>
        /// Fixed top-level objects. Each id text maps to a predefined serial number that forms the
        /// head's stamp, Name becomes its property in the composed config, and Type supplies its
        /// "$type". Compose throws if any of them is absent, and this order sets the property
        /// order.
        /// </summary>
        private static readonly (MonTextId Id, string Name, Type Type)[] Heads =
        {
            (MonServerManager.MonServerManagerId, "Server", typeof(MonServerManagerInfo)), 
            (MonSecurityManager.SecurityManagerId, "Security", typeof(MonSecurityManagerInfo)), 
            (MonDeviceManager.DeviceManagerId, "Devices", typeof(MonDeviceManagerInfo)), 
            (MonTagManager.TagsManagerId, "Tags", typeof(MonTagManagerInfo)), 
            (MonOpcUaManager.OpcUaManagerId, "OpcUa", typeof(MonOpcUaManagerInfo)),
            (MonScriptManager.ScriptManagerId, "Scripts", typeof(MonScriptManagerInfo)),
            (MonStoreManager.StoreManagerId, "DataStores", typeof(MonStoreManagerInfo)),
            (MonTimeSeriesManager.TimeSeriesManagerId, "TimeSeries", typeof(MonTimeSeriesManagerInfo))
        };

        /// <summary>
        /// Static, so it is shared by Server and Client. SkipIterationUtil skips objects whose
        /// exact runtime type (not a base type) is listed here.
        /// </summary>
        public static readonly HashSet<Type> IgnoredTypes = new HashSet<Type>();

        public static readonly MonJsonDataComposer Server =
            new MonJsonDataComposer(MonOperationDirection.Server);

        public static readonly MonJsonDataComposer Client =
            new MonJsonDataComposer(MonOperationDirection.Client);

        private readonly MonDecomposeContractResolver _decomposeResolver;
        private readonly MonComposeContractResolver _composeResolver;

        public const string SECTION_PROPERTY_NAME = "section";
        public const string DATA_PROPERTY_NAME = "data";
        public const string SLOT_PROPERTY_NAME = "slot";
        public const string BUFFER_PROPERTY_NAME = "buffer";
        public const string OBJECT_TREE_PROPERTY_NAME = "ot";

        /// <summary>
        /// Private, so Server and Client are the only instances. Only the decompose resolver
        /// depends on the direction.
        /// </summary>
        private MonJsonDataComposer(MonOperationDirection direction)
        {
            _decomposeResolver = new MonDecomposeContractResolver(direction);
            _composeResolver = new MonComposeContractResolver();
        }

        /// <summary>
        /// Lazy iterator, so even the null check runs only at the first MoveNext. Elements without
        /// "data" are skipped, and a non-object element or non-object data throws. The signal is
        /// checked before each element, so setting Break stops the enumeration between items.
        /// </summary>
        public static IEnumerable<JObject> YieldSlots(JArray slots, MonYieldSignal signal)
        {
            if (slots == null) throw new ArgumentNullException(nameof(slots));

            foreach (var token in slots)
            {
                if (signal != null && signal.Break) yield break;

                if (!(token is JObject item)) throw new ArgumentException(nameof(slots));
                if (!item.TryGetValue(DATA_PROPERTY_NAME, out var data)) continue;
                if (!(data is JObject slotData)) throw new ArgumentException(nameof(slots));

                yield return slotData;
            }
        }

        /// <summary>
        /// Flattens the buffer into slot data. Entries lacking "section" are skipped, and the same
        /// signal is passed down so a Break also stops the inner loop.
        /// </summary>
        public static IEnumerable<JObject> YieldSectionSlots(JArray bufferSections, MonYieldSignal signal)
        {
            if (bufferSections == null) throw new ArgumentNullException(nameof(bufferSections));

            foreach (var token in bufferSections)
            {
                if (signal != null && signal.Break) yield break;

                if (!(token is JObject bufferSection)) throw new ArgumentException(nameof(bufferSections));
                if (!bufferSection.TryGetValue(SECTION_PROPERTY_NAME, out var section)) continue;
                if (!(section is JArray children)) throw new ArgumentException(nameof(bufferSections));

                foreach (var item in YieldSlots(children, signal)) yield return item;
            }
        }

        /// <summary>
        /// Returns true when the subject should be skipped. A context mismatch throws before any
        /// check. Local objects, ignored types, objects already marked with this step and objects
        /// whose state is not important are skipped. Otherwise the step is written to the object,
        /// so a second visit in the same pass is skipped; this stops an object reached twice from
        /// being emitted twice. A subject lacking any of the cast interfaces throws
        /// InvalidCastException.
        /// </summary>
        private bool SkipIterationUtil(IMonContext context, IMonTrackingObject subject, byte composerStep)
        {
            if (context == null) throw new ArgumentNullException(nameof(context));

            var internals = (IMonTrackingObjectInternal) subject;
            var objectContext = ((IMonContextDependent) subject).Context;
            var meta = ((IMonProvideObjectMetaInfo) subject).MetaInfo;
            var state = ((IMonTrackingHelper) subject).State;

            if (!ReferenceEquals(objectContext, context)) throw new SomethingWentWrongException("Attempt to decompose an object from another context");
            if (internals.IsLocal) return true;
            if (IgnoredTypes.Contains(subject.GetType())) return true;
            if (meta.ComposerStep == composerStep) return true;
            if (!state.IsImportant) return true;
            meta.ComposerStep = composerStep;

            return false;
        }

        /// <summary>
        /// Counts post-order nodes for which SkipIterationUtil returns false. As a side effect it
        /// marks them with composerStep, and nothing here resets that mark.
        /// </summary>
        private int CountDeadBranch(IMonContext context, IMonTrackingObject start, byte composerStep)
        {
            var result = 0;

            MonTreeUtils.DepthFirstAction(MonTreeTraversalOrder.PostOrder, start, node => node.GetChildItems(),
                node =>
                {
                    result++;
                }, node => SkipIterationUtil(context, node, composerStep));

            return result;
        }

        /// <summary>
        /// Same traversal as CountDeadBranch, but it appends nodes in post-order and reports
        /// progress once per node. A node already marked with this step (for example, reached from
        /// an earlier dead subject) is not added again.
        /// </summary>
        private void AppendDeadBranch(IMonContext context, IList<IMonTrackingObject> list, IMonTrackingObject start,
            byte composerStep, MonProgressReporter reporter)
        {
            MonTreeUtils.DepthFirstAction(MonTreeTraversalOrder.PostOrder, start,
                node => node.GetChildItems(), node =>
                {
                    list.Add(node);
                    reporter?.UpdateOperationCount();
                }, node => SkipIterationUtil(context, node, composerStep));
        }

        /// <summary>
        /// Dead subjects always contribute their whole branch to DeadObjects, whatever the value of
        /// full. A live subject is filtered through SkipIterationUtil only when full is false. With
        /// full true, no context, local, ignored or important check runs and no mark is set, so a
        /// subject listed twice is serialized twice. Step value 2 is the visited mark for this
        /// pass.
        /// </summary>
        private MonDecompositionResult<IMonTrackingObject, T> DecomposeInternal<T>(IMonContext context,
            IEnumerable<IMonTrackingObject> subjects, Func<IMonTrackingObject, JsonSerializerSettings, JsonSerializer, T> serialize, 
            bool full, MonProgressReporter reporter)
        {
            var result = new MonDecompositionResult<IMonTrackingObject, T>(new List<MonSlotItem<IMonTrackingObject, T>>(),
                new List<IMonTrackingObject>());

            try
            {
                var settings = MonJsonUtils.CreateDefaultSettings();
                
                settings.ContractResolver = _decomposeResolver;
                // Compact output, with the direction-specific resolver deciding which members are
                // written.
                settings.Formatting = Formatting.None;

                var serializer = JsonSerializer.Create(settings);

                foreach (var subject in subjects)
                {
                    if (((IMonTrackingHelper) subject).State.IsDead)
                    {
                        // The whole branch is skipped from serialization here; only the subject's
                        // own marked descendants go into DeadObjects.
                        AppendDeadBranch(context, result.DeadObjects, subject, 2, reporter);
                        continue;
                    }

                    if (!full && SkipIterationUtil(context, subject, 2)) continue;

                    var data = serialize(subject, settings, serializer);
                    
                    var item = new MonSlotItem<IMonTrackingObject, T>(subject, data);
                    result.Objects.Add(item);
                    reporter?.UpdateOperationCount();
                }

                return result;
            }
            finally
            {
                foreach (var subject in subjects)
                {
                    ((IMonProvideObjectMetaInfo) subject).MetaInfo.ComposerStep = 0;
                }

                foreach (var node in result.DeadObjects)
                {
                    ((IMonProvideObjectMetaInfo) node).MetaInfo.ComposerStep = 0;
                }
            }
        }

        /// <summary>
        /// The writer is disposed (and flushed) with leaveOpen set, so the stream stays usable. The
        /// stream is returned positioned at its end, and the caller owns it and must rewind it
        /// before reading.
        /// </summary>
        private Stream SerializeToStream(IMonTrackingObject subject, JsonSerializerSettings settings, JsonSerializer serializer)
        {
            var stream = new MemoryStream();

            using (var writer = new StreamWriter(stream, leaveOpen: true))
            {
                serializer.Serialize(writer, subject);
            }

            return stream;
        }

        /// <summary>
        /// Emits only subjects that pass SkipIterationUtil, that is non-local, non-ignored and
        /// important, plus any dead branches.
        /// </summary>
        public MonDecompositionResult<IMonTrackingObject, Stream> DecomposeOnlyWithChanges(IMonContext context,
            IEnumerable<IMonTrackingObject> subjects, MonProgressReporter reporter)
        {
            if (context == null) throw new ArgumentNullException(nameof(context));

            return DecomposeInternal(context, subjects, SerializeToStream, false, reporter);
        }

        public MonDecompositionResult<IMonTrackingObject, Stream> DecomposeAll(
            IMonContext context, IEnumerable<IMonTrackingObject> subjects, MonProgressReporter reporter = null)
        {
            if (context == null) throw new ArgumentNullException(nameof(context));

            return DecomposeInternal(context, subjects, SerializeToStream, true, reporter);
        }

        /// <summary>
        /// Serializes every object that MonMosUtils.Unwrap yields for the context.
        /// </summary>
        public MonDecompositionResult<IMonTrackingObject, Stream> DecomposeAll(IMonContext context,
            MonProgressReporter reporter = null)
        {
            if (context == null) throw new ArgumentNullException(nameof(context));
            return DecomposeInternal(context, MonMosUtils.Unwrap(context), SerializeToStream, true, reporter);
        }

        /// <summary>
        /// Replaces each JObject that carries "$loc" with the object whose stamp that base64 value
        /// holds. It counts each replacement and recurses into the inserted object so its own
        /// placeholders are resolved too. The children are copied to an array only when some child
        /// is a JObject, because only JObjects are replaced and Replace changes the container being
        /// iterated. An unknown stamp throws.
        /// </summary>
        private void ComposeRecursive(JToken pivot, Dictionary<MonObjectStamp, JObject> objects, ref int total)
        {
            var items = pivot.Any(x => x is JObject) ? pivot.ToArray() : (IEnumerable<JToken>)pivot;

            foreach (var node in items)
            {
                if (node is JObject o 
                    && o.TryGetValue("$loc", out var locToken))
                {
                    var stamp = MonObjectStamp.FromBase64(locToken.Value<string>());

                    if (objects.TryGetValue(stamp, out var location))
                    {
                        node.Replace(location);
                        total++;
                        ComposeRecursive(location, objects, ref total);
                    }
                    else
                    {
                        throw new ArgumentException($"Unable to found location by stamp: {stamp}", nameof(objects));
                    }
                }
                else
                {
                    ComposeRecursive(node, objects, ref total);
                }
            }
        }

        /// <summary>
        /// Expects every object, heads included, to appear in the dictionary keyed by stamp; the
        /// objects are linked into the returned tree in place.
        /// </summary>
        public JObject Compose(IMonContext context, Dictionary<MonObjectStamp, JObject> objects)
        {
            if (context == null) throw new ArgumentNullException(nameof(context));

            var config = new JObject();

            var processedCount = 0;

            foreach (var head in Heads)
            {
                // Head stamps are built from the server uid and the predefined serial for the id,
                // the same way ConvertToSubject rekeys head records in the Defaults buffer.
                var stamp = new MonObjectStamp(context.GetServerUid(),
                    MonObjectStamp.PredefinedSerialNumbers.GetByFirst(head.Id.Text));

                MonJsonTypeBinder.Instance.BindToName(head.Type, out var assemblyName, out var typeName);

                if (objects.TryGetValue(stamp, out var value))
                {
                    config.Add(head.Name, value);
                    // Writes "TypeName, AssemblyName" from the binder so that deserialization can
                    // resolve the head's concrete type.
                    var defaultBinder = $"{typeName}, {assemblyName}";
                    value["$type"] = defaultBinder;
                    processedCount++;
                }
                else
                {
                    throw new SomethingWentWrongException($"Head key {head.Id.Text} not found during json composition");
                }
            }

            foreach (var pair in config)
            {
                ComposeRecursive(pair.Value, objects, ref processedCount);
            }

            // Each object must be used exactly once by count. For example, 8 heads plus 40
            // replaced placeholders match a dictionary of 48. An object that is never referenced,
            // or one referenced twice, breaks the equality.
            if (processedCount != objects.Count)
            {
                throw new SomethingWentWrongException($"Not all objects have been processed. " +
                                                      $"Expected = {objects.Count}, actual = {processedCount}");
            }

            return config;
        }

        /// <summary>
        /// Reads config["ot"], then for each MonBufferType value the section named by its ToString
        /// and that section's "buffer" array. A missing section fails on the cast or on the
        /// indexer. A stamp repeated across slots makes Dictionary.Add throw.
        /// </summary>
        public JObject Compose(IMonContext context, JObject config)
        {
            if (context == null) throw new ArgumentNullException(nameof(context));
            if (config == null) throw new ArgumentNullException(nameof(config));

            var objects = new Dictionary<MonObjectStamp, JObject>();
            var root = (JObject)config[OBJECT_TREE_PROPERTY_NAME];

            foreach (MonBufferType bufferType in Enum.GetValues(typeof(MonBufferType)))
            {
                var section = (JObject) root[bufferType.ToString()];
                var slots = (JArray) section[BUFFER_PROPERTY_NAME];

                foreach (var item in YieldSectionSlots(slots, MonYieldSignal.New))
                {
                    var(stamp, record) = ConvertToSubject(context.GetServerUid(), item, bufferType);
                    objects.Add(stamp, record);
                }
            }

            return Compose(context, objects);
        }

        (MonObjectStamp Stamp, JObject Value) ConvertToSubject(Guid serverUuid, JObject data, MonBufferType bufferType)
        {
            // Requires a JValue "Stamp" in data, otherwise it throws with the name "data".
            // data.Parent is the "data" property and its Parent is the slot object, whose "slot"
            // value must be a JValue. Both tokens are replaced in the buffer tree, which detaches
            // them, and the slot value is then moved inside data under "slot". In the Defaults
            // buffer, a record whose ID matches a head gets a stamp rebuilt from the server uid,
            // overwriting the stored Stamp so it matches what Compose looks up.
            if (data.TryGetValue("Stamp", out var stampToken))
            {
                if (stampToken is JValue jStamp)
                {
                    var slot = (JValue)((JObject)data.Parent.Parent)[SLOT_PROPERTY_NAME];
                    slot.Replace(MonJsonUtils.EmptyObject);

                    data.Replace(MonJsonUtils.EmptyObject);

                    data[SLOT_PROPERTY_NAME] = slot;

                    MonObjectStamp stamp = null;

                    if (bufferType == MonBufferType.Defaults)
                    {
                        var id = data["ID"]?.Value<string>();

                        if (id != null)
                        {
                            var tid = new MonTextId(id);

                            if (Heads.Any(t => t.Id == tid))
                            {
                                var serial = MonObjectStamp.PredefinedSerialNumbers.GetByFirst(id);
                                stamp = new MonObjectStamp(serverUuid, serial);
                                data["Stamp"] = stamp.ToBase64();
                            }
                        }
                    }

                    if (stamp == null)
                    {
                        stamp = MonObjectStamp.FromBase64(jStamp.Value<string>());
                    }

                    return (stamp, data);
                }
            }
           
            throw new ArgumentException(DATA_PROPERTY_NAME);
        }

        /// <summary>
        /// Expects an already composed config such as the output of Compose. The compose resolver
        /// and the reference resolver share one objects dictionary, and BeginResolve binds the
        /// context and dictionary to the shared resolver only for the duration of the using block.
        /// </summary>
        public MonObjectTreeInfo Deserialize(IMonContext context, JObject root)
        {
            if (context == null) throw new ArgumentNullException(nameof(context));
            
            var serializer = MonJsonUtils.CreateDefaultSerializer();
            var objects = new Dictionary<MonObjectStamp, IMonTrackingObject>();

            using (_composeResolver.BeginResolve(context, objects))
            {
                serializer.ContractResolver = _composeResolver;
                serializer.ReferenceResolver = new MonComposeReferenceResolver(objects);

                return root.ToObject<MonObjectTreeInfo>(serializer);
            }
        }

        /// <summary>
        /// Parses the stream, rebuilds the nested config from its slots and deserializes it. A null
        /// stream throws with the parameter name "data".
        /// </summary>
        public MonObjectTreeInfo Deserialize(IMonContext context, Stream data)
        {
            if (context == null) throw new ArgumentNullException(nameof(context));
            if (data == null) throw new ArgumentNullException(DATA_PROPERTY_NAME);

            var composed = MonJsonUtils.ToJContainer<JObject>(data);
            var config = Compose(context, composed);

            return Deserialize(context, config);
        }

        /// <summary>
        /// Produces one property per direct child of the context, keyed by the child's id text and
        /// without "$type" data. A repeated id makes JObject.Add throw.
        /// </summary>
        public JObject GetSchema(IMonContext context, MonSchemaSerializationMode schemaMode)
        {
            if (context == null) throw new ArgumentNullException(nameof(context));

            var serializer = MonJsonUtils.CreateDefaultSerializer();

            serializer.ContractResolver = new MonSchemaSerializationContractResolver(schemaMode);
            serializer.TypeNameHandling = TypeNameHandling.None;

            var i = context.GetChildItems();

            var result = new JObject();

            foreach (var item in i)
            {
                var element = JObject.FromObject(item, serializer);
                result.Add(item.GetId().ToString(), element);
            }

            return result;
        }
    }
}
