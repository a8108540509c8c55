/*
 * Intercepts writes to fields of change-tracked objects so that each assignment is recorded as an
 * update operation. CompileTimeValidate decides at build time which fields get the aspect.
 * RuntimeInitialize reads the per-property settings once, and OnSetValue uses them on every write.
 * A write raises changing and changed notifications for the related properties, stores the value,
 * and marks the owner modified inside an operation context. It also keeps the reference collectors
 * of the old and new values in step.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.References;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Utils;
using PostSharp.Aspects;
using PostSharp.Serialization;
using PostSharp.Reflection;

namespace Briretec.Mos.Core.Aspects
{
	[PortableFormatter, Serializable]
	class MonFieldAspectAttribute
		: LocationInterceptionAspect
	{
		// A change is important unless MonAspectSettingsAttribute says otherwise (its default).
		private bool _bringsImportantChanges = true;
		private string[] _relatedProperties;

		#region CompileTimeValidate & RuntimeInitialize

		/// <summary>
		/// Only writable instance fields qualify: properties, static or readonly fields and
		/// delegate-typed fields return false, so the aspect is not applied to them.
		/// </summary>
		public override bool CompileTimeValidate(LocationInfo locationInfo)
		{
			MonAspectUtils.ValidateDeclaringTypeForChangeTracking(locationInfo.DeclaringType);

			var memberInfo = MonAspectUtils.GetMemberInfoFromLocation(locationInfo);
			if (locationInfo.LocationKind != LocationKind.Field)
				return false;
			if (locationInfo.FieldInfo == null || locationInfo.IsStatic || locationInfo.FieldInfo.IsInitOnly)
				return false;
			if (typeof (Delegate).IsAssignableFrom(locationInfo.FieldInfo.FieldType))
				return false;

			if (memberInfo != null)
				MonAspectUtils.EmitWarningIfNecessary(this, memberInfo);

			return base.CompileTimeValidate(locationInfo);
		}

		public override void RuntimeInitialize(LocationInfo locationInfo)
		{
			base.RuntimeInitialize(locationInfo);

			// Without the settings attribute the field defaults stay in force: no related
			// properties, and changes count as important.
			var aspect = locationInfo.PropertyInfo.GetCustomAttributes(typeof(MonAspectSettingsAttribute), false).OfType<MonAspectSettingsAttribute>().FirstOrDefault();
			if (aspect != null)
			{
				_relatedProperties = aspect.RelatedProperties;
				_bringsImportantChanges = aspect.BringsImportantChanges;
			}
		}

		#endregion CompileTimeValidate & RuntimeInitialize

		#region OnSetValue 

		[DebuggerStepThrough]
		public sealed override void OnSetValue(LocationInterceptionArgs args)
		{
			// Read before SetNewValue, so this is the previous value, used for the update
			// operation and for removing the old reference.
			var oldValue = args.GetCurrentValue();

			var subject = (IMonSummaryTrackingObject)args.Instance;
			var context = subject.Context;

			if (_relatedProperties != null)
				foreach (var prop in _relatedProperties)
				{
					// raise property changing for the related properties
					var changingArgs = new MonPropertyChangingEventArgs(prop, args.Value, args.GetCurrentValue());
					subject.RaiseNotifyPropertyChanging(changingArgs);
				}

			// The field is written before the operation context begins; the factory below captures
			// both the new and the old value.
			args.SetNewValue(args.Value);

			Func<MonFlexibleUpdateOperation> updateFieldOperationFunc = () =>
				new MonFlexibleUpdateOperation(context, (IMonSummaryTrackingObject)args.Instance,
					args.Location.PropertyInfo, args.Value, oldValue, _relatedProperties);

			using (var operationContext = MonOperationContext<MonFlexibleUpdateOperation, IMonSummaryTrackingObject>.Begin(subject, updateFieldOperationFunc))
			{
				// Begin may return null; then the owner is not marked modified and
				// SuccessfulCompletion is skipped.
				if (operationContext != null)
					subject.State.SetNewState(MonObjectState.Modified, _bringsImportantChanges);
				

				// Property-Changed events (raise for the related properties)
				if (_relatedProperties != null)
					foreach (var prop in _relatedProperties)
					{
						var eventArgs = new System.ComponentModel.PropertyChangedEventArgs(prop);
						subject.RaiseNotifyPropertyChanged(eventArgs);
					}

				var isDuringDeserialization = subject.MetaInfo.IsInitialized == false;
			
				var oldTrackingObject = oldValue as IMonTrackingObjectInternal;
			
				// Reference bookkeeping is skipped while the old value is moving. In tracking mode
				// after initialization, the old value drops its reference from this owner and the
				// new value gains one. During deserialization outside default data file mode, only
				// the new reference is added.
				if (!(oldTrackingObject?.IsMoving() ?? false))
				{
					if (!isDuringDeserialization && context.ChangeTracker.CurrentMode == MonChangeTrackerMode.Tracking)
					{
						// Object references adding/removing
						oldTrackingObject?.GetReferenceCollector().RemoveReference(subject, args.Location.PropertyInfo);

						(args.Value as IMonTrackingObjectInternal)
							?.GetReferenceCollector().AddReference(subject, args.Value, args.Location.PropertyInfo);
					}
					else if (!MonMosUtils.IsDefaultDataFileMode && isDuringDeserialization)
						(args.Value as IMonTrackingObjectInternal)?.GetReferenceCollector()
							.AddReference(subject, args.Value, args.Location.PropertyInfo);
				}

				// Reached only if nothing above threw; disposal then ends the context either way.
				operationContext?.SuccessfulCompletion();
			}
		}

		#endregion OnSetValue 
	}
}
