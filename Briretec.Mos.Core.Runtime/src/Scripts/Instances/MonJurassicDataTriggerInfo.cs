using System.Linq;
using System.Security.Cryptography;

using Jurassic;
using Jurassic.Library;

using Briretec.Mos.Core.Scripts.Runtime.Jint;
using Briretec.Mos.Core.Tags.Runtime;

namespace Briretec.Mos.Core.Runtime.Scripts.Instances
{
	/// <summary>
	///		Data trigger instance for Javascript' execution context data map.
	/// </summary>
	public sealed class MonJurassicDataTriggerInfo : ObjectInstance
	{
		/// <summary>
		///		Trigger info CLR object.
		/// </summary>
		private readonly MonJintDataTriggerInfo _triggerInfo;

		/// <summary>
		///		Initialize new <see cref="MonJurassicDataTriggerInfo"/> class instance.
		/// </summary>
		/// <param name="engine">Running <see cref="ScriptEngine"/> instance.</param>
		/// <param name="triggerInfo">Trigger info CLR object.</param>
		public MonJurassicDataTriggerInfo(ScriptEngine engine, MonJintDataTriggerInfo triggerInfo)
			: base(engine)
		{
			// Initialize.
			this._triggerInfo = triggerInfo;

			// Populate methods & fields.
			this.PopulateFunctions();
			// Population must follow the assignment so the trigger info is in place.
			this.PopulateFields();
		}

		/// <summary>
		///		Gets state.
		/// </summary>
		[JSProperty(Name = "state")]
		public MonJurassicValueStateInstance State
		{
			// A new wrapper each read shares the same underlying state, so setting value, status
			// or time through it changes the trigger info.
			get { return new MonJurassicValueStateInstance(this.Engine, this._triggerInfo.state); }
		}

		/// <summary>
		///		Gets states.
		/// </summary>
		[JSProperty(Name = "states")]
		public ArrayInstance States
		{
			// The array is rebuilt on every read; pushing to it does not alter the states list.
			get { return MonJurassicUtils.ToJSArray(this.Engine, this._triggerInfo.states.Select(x => new MonJurassicValueStateInstance(this.Engine, x))); }
		}
	}
}
