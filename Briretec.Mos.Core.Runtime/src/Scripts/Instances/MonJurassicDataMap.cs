using System;
using System.Linq;

using Jurassic;
using Jurassic.Library;

using Briretec.Mos.Core.Scripts.Runtime.Jint;

namespace Briretec.Mos.Core.Runtime.Scripts.Instances
{
    /// <summary>
    ///     Data map pair instance for Javascript' execution context.
    /// </summary>
    public sealed class MonJurassicDataMapPair : ObjectInstance
    {
        /// <summary>
        ///     Initialize new <see cref="MonJurassicDataMapPair"/> class instance.
        /// </summary>
        /// <param name="engine">Running <see cref="ScriptEngine"/> instance.</param>
        /// <param name="key">Key inside data map.</param>
        /// <param name="value">Value inside data map.</param>
        public MonJurassicDataMapPair(ScriptEngine engine, string key, MonJurassicDataTriggerInfo value)
            : base(engine)
        {
            // Initialize.
            this.Key = key;
            // The pair is a snapshot and its properties have private setters, so scripts cannot
            // change the map through it.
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
        public MonJurassicDataTriggerInfo Value { get; private set; }
    }
    /// <summary>
    ///		Data map instance for Javascript' execution context.
    /// </summary>
    public sealed class MonJurassicDataMap : MonJurassicObjectInstance
	{
		/// <summary>
		///		Execution context native object.
		/// </summary>
		private readonly MonJintExecutionContext _executionContext;

		/// <summary>
		///		Initialize new <see cref="MonJurassicDataMap"/> class instance.
		/// </summary>
		/// <param name="engine">Running <see cref="ScriptEngine"/> instance.</param>
		/// <param name="executionContext">Execution context that provides variable data from script manager.</param>
		public MonJurassicDataMap(ScriptEngine engine, MonJintExecutionContext executionContext)
			: base(engine)
		{
			// Initialize.
			this._executionContext = executionContext;

			// Populate methods & fields.
			this.PopulateFunctions();
			// Data entries are not copied into properties; they are looked up by name on demand,
			// so later context changes show up.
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
            // Only names that are not already own or prototype members reach here, so a data key
            // such as "has" or "size" is shadowed and must be read another way.
            if (stringKey != null && this._executionContext.data.ContainsKey(stringKey))
            {
                // A new wrapper is made per access, so data.x === data.x is false.
                return new MonJurassicDataTriggerInfo(this.Engine, this._executionContext.data[stringKey]);
            }

            // Try next.
            return base.GetMissingPropertyValue(key);
        }

        /// <summary>
        ///     Check whether data map contains key.
        /// </summary>
        /// <param name="key">Key to check.</param>
        /// <returns>Check result.</returns>
        [JSFunction(Name = "has")]
        public bool Has(string key)
		{
			// A null key here depends on the dictionary type of data, which may throw.
			return this._executionContext.data.ContainsKey(key);
		}

        /// <summary>
        ///     Iterate pairs.
        /// </summary>
        /// <returns>Pairs in the instance.</returns>
        [JSFunction(Name = "pairs")]
        public ArrayInstance Pairs()
        {
            // The pairs are a snapshot in the map's enumeration order; later changes to the map
            // are not reflected.
            return MonJurassicUtils.ToJSArray(this.Engine, this._executionContext.data.Select(x => new MonJurassicDataMapPair(this.Engine, x.Key, new MonJurassicDataTriggerInfo(this.Engine, x.Value))));
        }

        /// <summary>
        ///     Gets size value.
        /// </summary>
        [JSProperty(Name = "size")]
		public int Size
		{
			// The size is read live from the context each time.
			get { return this._executionContext.data.Count; }
		}
    }
}
