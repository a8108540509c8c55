using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Briretec.Mos.Core.Json;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Briretec.Mos.Core.Utils
{
    /// <summary>
    /// The JSON settings every part shares (type names through <see cref="MonJsonTypeBinder"/>),
    /// and the helpers that join stored JSON sections into one document without parsing them.
    /// </summary>
    public static class MonJsonUtils
    {
        /// <summary>
        /// Every object and collection carries its "$type", bound by the MOS type binder, so the
        /// reader rebuilds the exact classes behind interface-typed members; a member read
        /// replaces the value its constructor set, and references count up from 1.
        /// </summary>
        public static JsonSerializerSettings CreateDefaultSettings()
        {
            return new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.All,
                TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Simple,
                ObjectCreationHandling = ObjectCreationHandling.Replace,
                ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
                SerializationBinder = MonJsonTypeBinder.Instance,
                ReferenceResolverProvider = () => new MonReferenceResolver(),
                Formatting = Formatting.None
            };
        }

        /// <summary>
        /// A new copy of the default settings on every read, so a caller may change it freely.
        /// </summary>
        public static JsonSerializerSettings DefaultSerializationSettings => CreateDefaultSettings();

        public static JsonSerializer CreateDefaultSerializer()
        {
            return JsonSerializer.Create(CreateDefaultSettings());
        }

        /// <summary>
        /// A new empty object on every read, so each use can be put into a tree of its own.
        /// </summary>
        public static JObject EmptyObject => new JObject();

        /// <summary>
        /// Reads one JSON document from the stream; comments before and inside it (the version
        /// comments of a stored configuration) are skipped. The stream is left open.
        /// </summary>
        public static T ToJContainer<T>(Stream stream) where T : JContainer
        {
            if (stream == null) throw new ArgumentNullException(nameof(stream));

            using (var streamReader = new StreamReader(stream, Encoding.UTF8, true, 4096, true))
            using (var reader = new JsonTextReader(streamReader))
            {
                while (reader.Read() && reader.TokenType == JsonToken.Comment)
                {
                }

                var token = JToken.ReadFrom(reader, new JsonLoadSettings { CommentHandling = CommentHandling.Ignore });

                if (token is T container)
                {
                    return container;
                }

                throw new JsonReaderException($"Expected a JSON {typeof(T).Name}, found {token.Type}");
            }
        }

        /// <summary>
        /// Serializes the value with the default settings into a new stream positioned at its
        /// start.
        /// </summary>
        public static Stream SerializeToStream(object value)
        {
            var stream = new MemoryStream();

            using (var writer = new StreamWriter(stream, new UTF8Encoding(false), 4096, true))
            {
                CreateDefaultSerializer().Serialize(writer, value);
            }

            stream.Seek(0, SeekOrigin.Begin);
            return stream;
        }

        /// <summary>
        /// Joins JSON documents into {"name":[doc1,doc2,...]}; the documents are read only when
        /// the result is read.
        /// </summary>
        public static Stream CombineArray(IEnumerable<Stream> items, string name)
        {
            if (items == null) throw new ArgumentNullException(nameof(items));
            if (name == null) throw new ArgumentNullException(nameof(name));

            var parts = new List<Stream> { ToStream("{" + JsonConvert.ToString(name) + ":[") };
            var first = true;

            foreach (var item in items)
            {
                if (!first)
                {
                    parts.Add(ToStream(","));
                }

                parts.Add(item);
                first = false;
            }

            parts.Add(ToStream("]}"));
            return new MonCombinedStream(parts.ToArray());
        }

        /// <summary>
        /// Joins JSON documents into {"name":{"key1":doc1,"key2":doc2,...}}, in the order of the
        /// dictionary.
        /// </summary>
        public static Stream CombineObject(IDictionary<string, Stream> items, string name)
        {
            if (items == null) throw new ArgumentNullException(nameof(items));
            if (name == null) throw new ArgumentNullException(nameof(name));

            var parts = new List<Stream> { ToStream("{" + JsonConvert.ToString(name) + ":{") };
            var first = true;

            foreach (var pair in items)
            {
                parts.Add(ToStream((first ? string.Empty : ",") + JsonConvert.ToString(pair.Key) + ":"));
                parts.Add(pair.Value);
                first = false;
            }

            parts.Add(ToStream("}}"));
            return new MonCombinedStream(parts.ToArray());
        }

        private static Stream ToStream(string text)
        {
            return new MemoryStream(Encoding.UTF8.GetBytes(text), false);
        }
    }
}
