/*
 * Abstract base for a recorded call against a tracking object. Call rejects a null subject and
 * passes it to the subclass's CallImpl. The two conversion helpers form a pair: one turns tracking
 * objects into JSON values that wrap their object path, and the other resolves such paths back to
 * live objects in a context.
 */
using System;
using System.Reflection;
using Briretec.Mos.Core.Json;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;

namespace Briretec.Mos.Core.Transactions {
	public abstract class MonCallerInfo {
		public void Call(IMonTrackingObject subject) {
			if (subject == null) {
				throw new ArgumentNullException();
			}
			CallImpl(subject);
		}

		protected abstract void CallImpl(IMonTrackingObject subject);

		public abstract MemberInfo GetMemberInfo(object targetObject);

		public abstract string GetErrorIntro();

		public abstract string GetTextDescription();

		protected object ConvertParameter(object source) {
			IMonTrackingObject asTracking = source as IMonTrackingObject;
			if (asTracking != null) {
				return new MonJvp<MonStrongPath>(asTracking.GetObjectPath());
			}
			return source;
		}

		protected object ConvertParameterBack(IMonContext context, object source) {
			IMonJsonValuePresenter jsonPresenter = source as IMonJsonValuePresenter;
			if (jsonPresenter != null) {
				MonStrongPath path = jsonPresenter.GetUnknownValue() as MonStrongPath;
				if (path != null) {
					IMonTrackingObject target = path.FindIdenticalObject(context);
					if (target == null) {
						// A path that no longer resolves in the given context raises an error
						// instead of yielding null.
						throw new InvalidOperationException(string.Format(Resources.Error_Common_ItemNotFound, path.Stamp));
					}
					return target;
				}
				// Presenters that hold anything other than a path are unwrapped to their raw
				// value.
				return jsonPresenter.GetUnknownValue();
			}
			return source;
		}
	}
}
