using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;
using PostSharp.Aspects;
using PostSharp.Reflection;

namespace Briretec.Mos.Core.Aspects
{
	/// <summary>
	/// Checks shared by the change-tracking aspects, at build time (types, members, parameters)
	/// and before each change (the state of the instance).
	/// </summary>
	internal static class MonAspectUtils
	{
		/// <summary>
		/// Change tracking applies only to types whose instances are tracked objects.
		/// </summary>
		public static void ValidateDeclaringTypeForChangeTracking(Type type)
		{
			if (type == null)
				throw new ArgumentNullException(nameof(type));

			if (!typeof(IMonSummaryTrackingObject).IsAssignableFrom(type))
				throw new InvalidOperationException(
					$"Type {type.FullName} does not implement {nameof(IMonSummaryTrackingObject)}, so its changes can't be tracked");
		}

		/// <summary>
		/// The property or field behind a location.
		/// </summary>
		public static MemberInfo GetMemberInfoFromLocation(LocationInfo locationInfo)
		{
			if (locationInfo == null)
				throw new ArgumentNullException(nameof(locationInfo));

			return (MemberInfo)locationInfo.PropertyInfo ?? locationInfo.FieldInfo;
		}

		/// <summary>
		/// Warns (OM0003) about a tracked member whose changes are tied to no property, unless its
		/// <see cref="MonAspectSettingsAttribute"/> asks to skip the warning.
		/// </summary>
		public static void EmitWarningIfNecessary(Aspect aspect, MemberInfo member)
		{
			if (member == null)
				throw new ArgumentNullException(nameof(member));

			var settings = member.GetCustomAttributes(typeof(MonAspectSettingsAttribute), true)
				.OfType<MonAspectSettingsAttribute>().FirstOrDefault();

			if (settings != null && (settings.SkipWarning || settings.RelatedProperties?.Length > 0))
				return;

			Trace.TraceWarning("OM0003: {0} of {1}.{2} tracks a member whose changes are tied to no property",
				aspect?.GetType().Name, member.DeclaringType?.Name, member.Name);
		}

		/// <summary>
		/// A tracked call is stored to be replayed, so its parameters can't be passed by reference
		/// and can't be delegates.
		/// </summary>
		public static void ValidateParameterType(Type parameterType)
		{
			if (parameterType == null)
				throw new ArgumentNullException(nameof(parameterType));

			if (parameterType.IsByRef || parameterType.IsPointer || typeof(Delegate).IsAssignableFrom(parameterType))
				throw new InvalidOperationException($"Parameter type {parameterType.Name} can't be used in a tracked member");
		}

		/// <summary>
		/// Changes are refused on an object that is not alive or whose removal has been committed.
		/// </summary>
		public static void ThrowOrCheckStatesOfInstance(object instance)
		{
			if (instance == null)
				throw new ArgumentNullException(nameof(instance));

			if (instance is IMonProvideObjectMetaInfo metaInfoProvider && !metaInfoProvider.MetaInfo.IsAlive)
				throw new InvalidOperationException(Resources.Error_MonRuntimeObject_Object_is_dead);

			if (instance is IMonSummaryTrackingObject trackingObject && trackingObject.State.IsDead)
				throw new InvalidOperationException(Resources.Error_MonRuntimeObject_Object_is_dead);
		}
	}
}
