/*
 * Wraps methods of change-tracked objects in transactions. OnEntry opens a transaction when none
 * is open, then opens a scope in the current one. OnExit closes that scope and, only if the same
 * call opened the transaction, closes it with a success or failure result. Both steps run under
 * the context's SyncRoot and do nothing for uninitialized objects or when the tracker is not in
 * tracking mode; a per-call tag carries the opened flag from entry to exit.
 */
using System;
using System.Diagnostics;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Utils;
using PostSharp.Aspects;
using PostSharp.Aspects.Advices;
using PostSharp.Serialization;

namespace Briretec.Mos.Core.Aspects
{
	[PortableFormatter, Serializable]
	internal sealed class MonMethodAspectAttribute : OnMethodBoundaryAspect
	{
		#region CompileTimeValidate

		public override bool CompileTimeValidate(System.Reflection.MethodBase method)
		{
			MonAspectUtils.ValidateDeclaringTypeForChangeTracking(method.DeclaringType);

			// Special-name methods such as property accessors and operators are not intercepted.
			if (method.IsSpecialName)
				return false;

			foreach (var parameterInfo in method.GetParameters())
				MonAspectUtils.ValidateParameterType(parameterInfo.ParameterType);

			MonAspectUtils.EmitWarningIfNecessary(this, method);
			return base.CompileTimeValidate(method);
		}

		#endregion CompileTimeValidate

		#region OnEntry

		/// <summary>
		/// Nested calls find a transaction already open and leave this flag false, so only the
		/// outermost call closes the transaction.
		/// </summary>
		private class MonExecutionTag
		{
			public bool ThisAspectOpenedTransaction;
		}

		[DebuggerStepThrough]
		public override void OnEntry(MethodExecutionArgs args)
		{
			base.OnEntry(args);

			var transactionTag = new MonExecutionTag();
			// Stored before any early return so that OnExit can always cast the tag.
			args.MethodExecutionTag = transactionTag;

			var monObject = (IMonSummaryTrackingObject)args.Instance;

			// do not do any work yet
			// delay the opening as much as possible
			if (!monObject.MetaInfo.IsInitialized)
				return;

			if (monObject.Context == null)
				throw new NullReferenceException(Resources.Error_BadExecutionContext);

			lock (monObject.Context.SyncRoot)
			{
				if (monObject.Context.ChangeTracker.CurrentMode != MonChangeTrackerMode.Tracking)
					return;

				// Check the state of the instance before every method call.
				MonAspectUtils.ThrowOrCheckStatesOfInstance(monObject);

				if (!monObject.Context.ChangeTracker.IsOpen)
				{
					// Argument values are copied into the caller info that describes the new
					// transaction.
					var arguments = new object[args.Arguments.Count];
					for (var i = 0; i < args.Arguments.Count; i++)
						arguments[i] = args.Arguments.GetArgument(i);

					var methodAlias = MonMosUtils.GetDisplayName(args.Method, true);
					var methodCallerInfo = new MonMethodCallerInfo(MonMethodSignature.Generate(args.Method), arguments, methodAlias);
					var transactionDescriptor = new MonTransactionDescriptor(monObject, methodCallerInfo);
					var transactionSettings = MonMosUtils.GetTransactionSettings(args.Method);

					// The value returned by OpenTransaction, not the attempt itself, decides
					// whether this call owns the transaction.
					transactionTag.ThisAspectOpenedTransaction =
						monObject.Context.ChangeTracker.OpenTransaction(transactionDescriptor, transactionSettings);

					var openArgs = new MonOpenTransactionArgs(this, args.Method);
					((IMonTrackingObjectInternal)args.Instance).AfterOpenTransactionCallback(openArgs);
				}

				var transaction = monObject.Context.ChangeTracker.CurrentTransaction;
				// Every call that reaches this point opens a scope, matched by CloseScope in
				// OnExit.
				transaction.OpenScope();

				transaction.Reporter?.SetCurrentSubjects(new object[] { monObject, args.Method });
			}
		}

		#endregion OnEntry

		#region OnExit

		[DebuggerStepThrough]
		public override void OnExit(MethodExecutionArgs args)
		{
			base.OnExit(args);

			var monObject = (IMonSummaryTrackingObject)args.Instance;

			if (!monObject.MetaInfo.IsInitialized)
				return;

			if (monObject.Context == null)
				throw new NullReferenceException(Resources.Error_BadExecutionContext);

			var tag = (MonExecutionTag)args.MethodExecutionTag;

			lock (monObject.Context.SyncRoot)
			{
				if (monObject.Context.ChangeTracker.CurrentMode != MonChangeTrackerMode.Tracking)
					return;
				
				var isErrorOccured = args.Exception != null;
				// If the method threw, the scope is closed as failed.
				monObject.Context.ChangeTracker.CurrentTransaction.CloseScope(isErrorOccured);

				if (tag.ThisAspectOpenedTransaction)
				{
					// The default result is used on success; an exception replaces it with a
					// Failed result carrying that exception. The close callback runs before
					// CloseTransaction.
					var result = new MonTransactionResult();
					if (args.Exception != null)
						result = new MonTransactionResult(MonTransactionResultType.Failed, args.Exception);

					var closeArgs = new MonCloseTransactionArgs(null, args.Method, result);
					((IMonTrackingObjectInternal)args.Instance).BeforeCloseTransactionCallback(closeArgs);
					monObject.Context.ChangeTracker.CloseTransaction(result, true);
				}
			}
		}

		#endregion OnExit
	}
}
