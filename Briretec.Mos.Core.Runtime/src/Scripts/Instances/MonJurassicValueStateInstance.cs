using System;
using System.Security.Cryptography;

using Jurassic;
using Jurassic.Library;

using Briretec.Mos.Core.Scripts.Runtime.Jint;
using Briretec.Mos.Core.Tags.Runtime;

namespace Briretec.Mos.Core.Runtime.Scripts.Instances
{
	/// <summary>
	///		Value state constructor for Javascript' execution context.
	/// </summary>
	public sealed class MonJurassicValueStateConstructor : ClrFunction
	{
		/// <summary>
		///     Initialize new <see cref="MonJurassicValueStateConstructor"/> class instance.
		/// </summary>
		/// <param name="engine">Operation <see cref="ScriptEngine"/> instance.</param>
		public MonJurassicValueStateConstructor(ScriptEngine engine)
			: base(
				engine.Function.InstancePrototype, "ValueState",
				new MonJurassicValueStateInstance(engine.Object.InstancePrototype))
		{

		}

		/// <summary>
		///     Constructs a new object injecting the specified set of prototypes.
		/// </summary>
		/// <returns>A new instance of <see cref="MonJurassicValueStateInstance" />.</returns>
		[JSConstructorFunction]
		public MonJurassicValueStateInstance Construct()
		{
			// Instances from `new ValueState()` start with an empty state and use this
			// constructor's prototype.
			return new MonJurassicValueStateInstance(this.InstancePrototype);
		}
	}

    /// <summary>
    ///		Value state instance for Javascript' execution context.
    /// </summary>
    public sealed class MonJurassicValueStateInstance : ObjectInstance
	{
		/// <summary>
		///		Value state CLR object.
		/// </summary>
		private readonly MonJintValueStateInfo _valueState;

		/// <summary>
		///		Initialize new <see cref="MonJurassicValueStateInstance"/> class instance.
		/// </summary>
		/// <param name="engine">Running <see cref="ScriptEngine"/> instance.</param>
		/// <param name="valueState">Value state information like <see cref="MonRuntimeState"/>.</param>
		public MonJurassicValueStateInstance(ScriptEngine engine, MonJintValueStateInfo valueState)
			: base(engine)
		{
			// Initialize.
			this._valueState = valueState;

			// Populate methods & fields.
			this.PopulateFunctions();
			// Population must follow the assignment so the accessors see the state.
			this.PopulateFields();
		}

		/// <summary>
		///     Initializes an instance of the <see cref="MonJurassicValueStateInstance"/> class using the given prototype.
		/// </summary>
		/// <param name="prototype">The next object in the prototype chain. Cannot be <c>null</c>.</param>
		public MonJurassicValueStateInstance(ObjectInstance prototype)
			: base(prototype)
		{
			// Initialize.
			this._valueState = new MonJintValueStateInfo();

			// Populate methods & fields.
			this.PopulateFunctions();
			// This path is also used for the shared prototype object, which owns its own empty
			// state.
			this.PopulateFields();
		}

		/// <summary>
		///     Gets specific value object.
		/// </summary>
		[JSProperty(Name = "value")]
		public ObjectInstance Value
		{
			// Unsupported value types throw ArgumentException on read.
			get { return MonJurassicUtils.ToJurassic(this.Engine, this._valueState.value); }
			// Assigning through JS converts back to CLR types, such as Number to double.
			set { this._valueState.value = MonJurassicUtils.FromJurassic(value); }
		}

		/// <summary>
		///     Gets status value.
		/// </summary>
		[JSProperty(Name = "status")]
		public int Status
		{
			get { return this._valueState.status; }
			set { this._valueState.status = value; }
		}

		/// <summary>
		///     Gets time value.
		/// </summary>
		[JSProperty(Name = "time")]
		public DateInstance Time
		{
			// A DateTime.MinValue time is read back as an invalid Date.
			get { return this.Engine.Date.Construct(MonJurassicUtils.ToJSDate(this._valueState.time)); }
			// Assigning an invalid Date stores DateTime.MinValue; a null assignment throws.
			set { this._valueState.time = MonJurassicUtils.ToDateTime(value.ValueInMilliseconds); }
		}

		/// <summary>
		///     Gets CLR value state.
		/// </summary>
		public MonJintValueStateInfo ClrValueState
		{
			// The live object is returned, not a copy; FromJurassic relies on this to unwrap
			// states.
			get { return this._valueState; }
		}
	}
}
