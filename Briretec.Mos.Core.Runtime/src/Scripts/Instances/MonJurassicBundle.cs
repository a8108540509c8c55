using System;
using System.Linq;
using System.Security.Cryptography;

using Jurassic;
using Jurassic.Library;

using Briretec.Mos.Core.Scripts.Runtime;

namespace Briretec.Mos.Core.Runtime.Scripts.Instances
{
    /// <summary>
    ///     Bundle pair instance for Javascript' execution context.
    /// </summary>
    public sealed class MonJurassicBundlePair : ObjectInstance
    {
        /// <summary>
        ///     Initialize new <see cref="MonJurassicBundlePair"/> class instance.
        /// </summary>
        /// <param name="engine">Running <see cref="ScriptEngine"/> instance.</param>
        /// <param name="key">Key inside bundle.</param>
        /// <param name="value">Value inside bundle.</param>
        public MonJurassicBundlePair(ScriptEngine engine, string key, object value)
            : base(engine)
        {
            // Initialize.
            this.Key = key;
            // Values are stored as held in the bundle, without conversion.
            this.Value = value;

            // Populate methods & fields.
            this.PopulateFunctions();
            // Population follows the assignments so key and value are set when registered.
            this.PopulateFields();
        }

        /// <summary>
        ///     Gets key value inside map.
        /// </summary>
        [JSProperty(Name = "key")]
        public string Key { get; private set; }

        /// <summary>
        ///     Gets value object inside map.
        /// </summary>
        [JSProperty(Name = "value")]
        public object Value { get; private set; }
    }

    /// <summary>
    ///		Bundle instance for Javascript' execution context.
    /// </summary>
    public sealed class MonJurassicBundle : MonJurassicObjectInstance
	{
		/// <summary>
		///		The shared bundle holds Jint values; this engine converts the values set here.
		/// </summary>
		private static readonly Jint.Engine JintConverter = new Jint.Engine();

		/// <summary>
		///		Initialize new <see cref="MonJurassicBundle"/> class instance.
		/// </summary>
		/// <param name="engine">Running <see cref="ScriptEngine"/> instance.</param>
		public MonJurassicBundle(ScriptEngine engine)
			: base(engine)
		{
			// Populate methods & fields.
			this.PopulateFunctions();
			// No entries are copied here; reads go to the shared static bundle, so every script
			// and engine sees the same data.
			this.PopulateFields();
		}

        /// <summary>
        ///     Gets the value of a property with a specified key. <see cref="System.String"/> key is from root object.
        /// </summary>
        /// <param name="key">The key of the property to retrieve.</param>
        /// <returns>The property value, or <see cref="Undefined.Value"/> if the property does not exist.</returns>
        protected override object GetMissingPropertyValue(object key)
        {
            // String key can be searched first.
            string stringKey = key as string;
            // Only names that are not real members reach here, so keys like "get", "set" or "size"
            // are readable only through get().
            if (stringKey != null && MonRuntimeScriptManager.Bundle.TryGetValue(stringKey, out Jint.Native.JsValue value))
            {
                // The bundle is shared with the Jint scripts; stored values come back as CLR values.
                return value.ToObject();
            }

            // Try next.
            return base.GetMissingPropertyValue(key);
        }

        /// <summary>
        ///     Update or add key and value to bundle.
        /// </summary>
        /// <param name="key">Key to update or add.</param>
        /// <param name="value">Value to set for the key.</param>
        [JSFunction(Name = "set")]
		public void Set(string key, object value)
		{
			// Same as hashmap's indexer.
			var jsValue = Jint.Native.JsValue.FromObject(JintConverter, MonJurassicUtils.FromJurassic(value));
			MonRuntimeScriptManager.Bundle.AddOrUpdate(key, jsValue, (k, o) => jsValue);
		}

		/// <summary>
		///     Delete key from bundle.
		/// </summary>
		/// <param name="key">Key to delete.</param>
		[JSFunction(Name = "delete")]
		public bool Delete(string key)
		{
			// The removed value is discarded; only success is reported.
			Jint.Native.JsValue value;
			// The result is false when the key was absent.
			return MonRuntimeScriptManager.Bundle.TryRemove(key, out value);
		}

        /// <summary>
        ///     Clear all entries.
        /// </summary>
        [JSFunction(Name = "clear")]
        public void Clear()
        {
            // This clears the bundle for every script, not only the calling one.
            MonRuntimeScriptManager.Bundle.Clear();
        }

        /// <summary>
        ///     Get value from given key in the bundle. Null value will be return if key does not exist.
        /// </summary>
        /// <param name="key">Key to query value from.</param>
        /// <returns>Value in the bundle.</returns>
        [JSFunction(Name = "get")]
		public object Get(string key)
		{
			// Try value.
			Jint.Native.JsValue value;
			// A null key depends on the shared dictionary; a concurrent dictionary throws on null.
			if (MonRuntimeScriptManager.Bundle.TryGetValue(key, out value))
			{
				// A key stored with a null value and a missing key both return null; use has() to
				// tell them apart.
				return value.ToObject();
			}

			// Not found.
			return null;
		}

		/// <summary>
		///     Check whether bundle contains key.
		/// </summary>
		/// <param name="key">Key to check.</param>
		/// <returns>Check result.</returns>
		[JSFunction(Name = "has")]
		public bool Has(string key)
		{
			// Shared with all scripts, so the result can change straight after this call.
			return MonRuntimeScriptManager.Bundle.ContainsKey(key);
		}

        /// <summary>
        ///     Iterate pairs in the bundle.
        /// </summary>
        /// <returns>Pairs in the bundle.</returns>
        [JSFunction(Name = "pairs")]
        public ArrayInstance Pairs()
        {
            // The snapshot is taken while enumerating a shared dictionary, so concurrent writes
            // may or may not appear.
            return MonJurassicUtils.ToJSArray(this.Engine, MonRuntimeScriptManager.Bundle.Select(x => new MonJurassicBundlePair(this.Engine, x.Key, x.Value.ToObject())));
        }

        /// <summary>
        ///     Gets number of entries in the bundle.
        /// </summary>
        /// <returns>Number of entries in the bundle.</returns>
        [JSProperty(Name = "size")]
		public int Size
		{
			// The count is a point-in-time value of the shared bundle.
			get { return MonRuntimeScriptManager.Bundle.Count; }
		}
	}
}
