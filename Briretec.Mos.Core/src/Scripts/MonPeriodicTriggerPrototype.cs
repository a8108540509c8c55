/*
 * Captures a periodic trigger's interval so an equal trigger can be rebuilt later. The copy
 * constructor reads Interval from the original, CreateObject adds a new trigger to the owning
 * expression with that interval, and Fill copies it onto the new object again.
 */
using Briretec.Mos.Core.ObjectModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Briretec.Mos.Core.Scripts {
	public sealed class MonPeriodicTriggerPrototype : MonExpressionTriggerPrototype<MonPeriodicTrigger>, IMonCommonPeriodicTrigger {
		internal MonPeriodicTriggerPrototype(MonPeriodicTrigger original, MonPrototypeSettings settings) : base(original, settings) {
			Interval = original.Interval;
		}

		[JsonConstructor]
		MonPeriodicTriggerPrototype(MonTextId originalId, IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings) : base(originalId, childPrototypes, settings) { }

		/// <summary>
		/// The trigger is created through the owning expression using newId.
		/// </summary>
		protected override MonPeriodicTrigger CreateObject(MonExpression owner, MonTextId newId, MonInstanceOptions options) => owner.AddPeriodicTriggerInternal(newId, Interval, options);

		/// <summary>
		/// Runs the base fill first, then copies this prototype's Interval onto the new trigger.
		/// </summary>
		protected override void Fill(MonPeriodicTrigger newObject) {
			base.Fill(newObject);
			newObject.Interval = Interval;
		}
		public uint Interval {
			get => _interval;
			set => _interval = value;
		}
		private uint _interval;
	}
}
