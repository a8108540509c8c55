#region Using Directives

using System;
using System.Linq;
using System.Reflection;
using System.Security;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Utils;
using PostSharp.Aspects;
using PostSharp.Aspects.Dependencies;
using PostSharp.Extensibility;
using PostSharp.Reflection;
using PostSharp.Serialization;

#endregion

namespace Briretec.Mos.Core.Aspects
{
	#region MonPropertyAspect Class

	/// <summary>
	/// An AOP aspect for properties for classes that derive from MonInstance
	/// </summary>
	///
	[MulticastAttributeUsage(MulticastTargets.Property)]
	[PSerializable]
	internal class MonPropertyAspectAttribute : LocationInterceptionAspect
	{

		/// <summary>
		/// Runs at build time; returning false leaves the property unwoven, so static, write-only
		/// and read-only properties are silently skipped rather than rejected.
		/// </summary>
		public override bool CompileTimeValidate(LocationInfo locationInfo)
		{
			MonAspectUtils.ValidateDeclaringTypeForChangeTracking(locationInfo.DeclaringType);

			// Some requirements for applying aspects...
			var targetLocation = MonAspectUtils.GetMemberInfoFromLocation(locationInfo);
			if (locationInfo.IsStatic)
			{
				return false;
			}

			if (locationInfo.PropertyInfo == null || !locationInfo.PropertyInfo.CanWrite || !locationInfo.PropertyInfo.CanRead)
			{
				return false;
			}

			MonAspectUtils.ValidateParameterType(locationInfo.LocationType);

			if (targetLocation != null)
			{
				MonAspectUtils.EmitWarningIfNecessary(this, targetLocation);
			}

			return base.CompileTimeValidate(locationInfo);
		}

		/// <summary>
		/// Raised after the value has been changed.
		/// </summary>
		/// <param name="args">Advice arguments.</param>
		public sealed override void OnSetValue(LocationInterceptionArgs args)
		{
			// The cast throws if the aspect is applied to a type that does not implement
			// IMonSummaryTrackingObject.
			var targetObject = (IMonSummaryTrackingObject)args.Instance;

			//
			// If this object is being deserialized, there is no context, so
			// we need to skip validation and change tracking.
			//
			// Skipping  change tracking 
			//
			if (!(targetObject.MetaInfo.IsInitialized))
			{
				// The value is still stored during loading; only comparison, context checks and
				// tracking are skipped.
				args.SetNewValue(args.Value);
				return;
			}

			// A write that leaves the value unchanged returns before any context check, so it
			// never opens a transaction or needs a context.
			if (Equals(args.Value, args.GetCurrentValue()))
			{
				return;
			}

			if (targetObject.Context == null)
			{
				throw new NullReferenceException(Properties.Resources.Error_BadExecutionContext);
			}

			// Checking the mode, opening the transaction and closing it all happen under one lock,
			// so concurrent writes on the same context cannot interleave scopes.
			lock (targetObject.Context.SyncRoot)
			{
				if (targetObject.Context.ChangeTracker.CurrentMode != MonChangeTrackerMode.Tracking)
				{
					// Outside recording mode the new value is stored without change tracking.
					args.SetNewValue(args.Value);
					return;
				}

				MonAspectUtils.ThrowOrCheckStatesOfInstance(args.Instance);

				MemberInfo targetMember = null;

				var transactionOpened = false;
				var targetLocationInfo = MonAspectUtils.GetMemberInfoFromLocation(args.Location);

				// Only the outermost write opens a transaction; nested writes from setter bodies
				// join the current one as scopes.
				if (!targetObject.Context.ChangeTracker.IsOpen)
				{
					var displayName = targetLocationInfo.GetDisplayName(true);
					//
					// Call OpenTransaction...
					// Set the transaction subjects (this includes the transaction being opened and the object itself)
					// Set operation name
					//
					var triggerContext = new MonPropertyCallerInfo(args.Binding.LocationInfo.Name, args.Value, displayName);
					targetMember = MonAspectUtils.GetMemberInfoFromLocation(args.Location);
					var txDesc = new MonTransactionDescriptor(targetObject, triggerContext);

					var txSettings = targetMember.GetTransactionSettings();
					transactionOpened = targetObject.Context.ChangeTracker.OpenTransaction(txDesc, txSettings,null);
					
					// Give opportunity to do something after the transaction has been opened
					var arg = new MonOpenTransactionArgs(this, targetMember);
					((IMonTrackingObjectInternal)args.Instance).AfterOpenTransactionCallback(arg);
				}

				// Read after the open step so that nested writes get the already open transaction.
				var tx = targetObject.Context.ChangeTracker.CurrentTransaction;

				tx.OpenScope();

				//
				// Prepare transaction reporting
				// 
				tx.Reporter?.SetCurrentSubjects(new object[] { targetObject, targetLocationInfo });


				//
				//
				// set the new value 
				//
				var result = new MonTransactionResult();
				try
				{
					// The setter may itself write other tracked properties, which re-enter this
					// method and add nested scopes.
					args.SetNewValue(args.Value);
				}
				catch (Exception e)
				{
					result = new MonTransactionResult(MonTransactionResultType.Failed, e);
					// The failure is recorded before rethrowing so the finally block closes the
					// scope and transaction as failed.
					throw;
				}
				finally
				{
					var transactionToClose = result.ResultType == MonTransactionResultType.Failed;

					// Every OpenScope is paired with this CloseScope, even when the setter throws.
					targetObject.Context.ChangeTracker.CurrentTransaction.CloseScope(transactionToClose);

					//
					// Close the transaction?
					//
					if (transactionOpened)
					{
						MonCloseTransactionArgs arg = new MonCloseTransactionArgs(null,targetMember,result);

						((IMonTrackingObjectInternal)args.Instance).BeforeCloseTransactionCallback(arg);
						// Only the call that opened the transaction closes it, so nested writes
						// never close an outer transaction.
						targetObject.Context.ChangeTracker.CloseTransaction(result,true);
					}
				}
			}
		}

		public MonPropertyAspectAttribute()
		{
		}

		protected MonPropertyAspectAttribute(PortableFormatterConstructorContext context)
		{
		}

	}

	#endregion

}
