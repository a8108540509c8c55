/*
 * Gathers what a script run sees: the wrapped expression, a fresh data map, the bundle, and the
 * input and output argument maps, plus the current trigger and signal time set through SetParams.
 */
using System;
using Jint.Native;
using Briretec.Mos.Core.Annotations;

namespace Briretec.Mos.Core.Scripts.Runtime.Js
{
	public sealed class MonJsExecutionContext : MonJsObject
	{
		public MonJsExecutionContext([NotNull] IMonRuntimeExpression expression)
		{
			if (expression is null)
				throw new ArgumentNullException(nameof(expression));

			Expression = new MonJsExpression(expression);
			Data = new MonJsDataDictionary();
			Bundle = new MonJsBundle();
			InputArguments = new MonJsInputArgumentDictionary();
			OutputArguments = new MonJsOutputArgumentDictionary();
		}

		public MonJsExpression Expression { get; }

		public string CurrentTrigger { get; private set; }

		public MonJsDataDictionary Data { get; }

		public MonJsBundle Bundle { get; }

		/// <summary>
		/// Token is the only property here that callers can replace after construction.
		/// </summary>
		public JsValue Token { get; set; }

		public DateTime SignalTime { get; private set; }

		public MonJsInputArgumentDictionary InputArguments { get; }

		public MonJsOutputArgumentDictionary OutputArguments { get; }

		[MonJsIgnoreMember]
		public void SetParams(string currentTrigger, DateTime signalTime)
		{
			CurrentTrigger = currentTrigger;
			// SpecifyKind relabels the time as Local without shifting it, so 08:00 UTC is stored
			// as 08:00 Local.
			SignalTime = DateTime.SpecifyKind(signalTime, DateTimeKind.Local);
		}
	}
}
