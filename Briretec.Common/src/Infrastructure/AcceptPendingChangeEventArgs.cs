/*
 * Carries a proposed property change, with its name, new value and old value, to handlers, which
 * can veto it through CancelPendingChange or report a failure in Error.
 */
using System;

namespace Briretec.Common.Infrastructure
{
	public class AcceptPendingChangeEventArgs : EventArgs
	{
		public AcceptPendingChangeEventArgs(string propertyName, object newValue, object oldValue)
		{ 
			PropertyName = propertyName;
			NewValue = newValue;
			OldValue = oldValue;
		}

		public string PropertyName { get; private set; }

		public object NewValue { get; private set; }

		public object OldValue { get; private set; }

		public bool CancelPendingChange { get; set; }

		public Exception Error { get; set; }
	}
}
