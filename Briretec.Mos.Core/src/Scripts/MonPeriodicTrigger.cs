/*
 * Defines an expression trigger that carries an interval, kept as a validated property serialized
 * under the JSON name "int". GetKnownPrototype copies the trigger into a
 * MonPeriodicTriggerPrototype, and GetRuntimeInstanceImpl builds a MonRuntimePeriodicTrigger from
 * it. The interval starts at DEFAULT_INTERVAL from the field initializer, so both constructors
 * have a value before anything else sets it.
 */
using System.ComponentModel;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.Validation;
using Newtonsoft.Json;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Scripts.Runtime;

namespace Briretec.Mos.Core.Scripts {
	[MonObjectMetadata(typeof(MonObjectMetadata), "PeriodicTriggerProperties", "PeriodicTriggerPropertiesOrder")]
	public sealed class MonPeriodicTrigger : MonExpressionTrigger<MonPeriodicTriggerPrototype>, IMonCommonPeriodicTrigger {
		public const uint DEFAULT_INTERVAL = 1000;
		public const string INTERVAL_MIN_NAME = "int";

		public const string INTERVAL_DISPLAY_NAME = "Interval";

		/// <summary>
		/// Evaluates to 10,800,000 and serves as the upper bound in the Interval validation below.
		/// </summary>
		public const int MAX_INTERVAL = 3 * 60 * 60 * 1000;

		/// <summary>
		/// This trigger does not handle changes to child items, so any call throws
		/// NotSupportedException.
		/// </summary>
		protected override void ChildItemsChangedCoreHandler(object sender, IMonCollectionChangedArgs<IMonTrackingObject> args) => throw new System.NotSupportedException();

		public override MonPeriodicTriggerPrototype GetKnownPrototype(MonPrototypeSettings settings) => new MonPeriodicTriggerPrototype(this, settings);

		protected override IMonRuntimeExpressionTrigger GetRuntimeInstanceImpl() => new MonRuntimePeriodicTrigger(this);

		/// <summary>
		/// Validation keeps Interval between 10 and MAX_INTERVAL, and both failures are reported
		/// under the display name.
		/// </summary>
		[MonCallerAccess, MonPermission(MonScriptPermissions.UpdateExpression)]
		[DisplayName(INTERVAL_DISPLAY_NAME)]
		[JsonProperty(INTERVAL_MIN_NAME)]
		[MonIntGreaterThanValidation(FieldName = INTERVAL_DISPLAY_NAME, Second = 10)]
		[MonIntLessThanValidation(FieldName = INTERVAL_DISPLAY_NAME, Second = MAX_INTERVAL)]
		public uint Interval {
			get => _interval;
			set => _interval = value;
		}
		/// <summary>
		/// Ties the backing field to Interval for the aspect machinery.
		/// </summary>
		[MonAspectSettings(RelatedProperties = new string[] { nameof(Interval) })]
		private uint _interval = DEFAULT_INTERVAL;

		/// <summary>
		/// Assigns through the property rather than the field, so the passed interval replaces the
		/// default of 1000.
		/// </summary>
		internal MonPeriodicTrigger(IMonContext context, MonTextId id, uint interval, MonInstanceOptions options) : base(context, id, options) {
			Interval = interval;
		}

		/// <summary>
		/// The interval keeps its default of 1000 unless it is set after construction.
		/// </summary>
		private MonPeriodicTrigger(MonTextId id, MonObjectStamp stamp) : base(id, stamp) { }
	}
}
