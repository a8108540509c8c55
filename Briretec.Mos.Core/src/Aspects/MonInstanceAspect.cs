/*
 * Applies change-tracking setup to concrete tracked types. At build time CompileTimeValidate
 * rejects abstract types and throws for public constructors. CompileTimeInitialize checks property
 * metadata, child/reference markers and JSON member settings, throwing on any mismatch. At run
 * time OnEntry runs on constructor entry and records whether the aspect belongs to the instance's
 * own type and whether a JSON constructor was used. OnInstanceConstructed then reads those fields
 * to finish initializing instances built through ordinary constructors.
 */
using System.Linq.Expressions;
using Briretec.Common.Infrastructure.Errors;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Json;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.References;
using Briretec.Mos.Core.OpcUa;
using Briretec.Mos.Core.Scripts;
using Briretec.Mos.Core.Security;
using Briretec.Mos.Core.Stores;
using Briretec.Mos.Core.TimeSeries;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.Transactions;
using PostSharp.Aspects.Advices;
using PostSharp.Serialization;
using System;
using System.ComponentModel;
using System.Reflection;
using Briretec.Mos.Core.Method;
using PostSharp.Aspects;
using PostSharp.Aspects.Serialization;
using System.Linq;
using System.Diagnostics;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Briretec.Common;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.Properties;
using Newtonsoft.Json;
using PostSharp.Reflection;

namespace Briretec.Mos.Core.Aspects
{
	/// <summary>
	/// Validates tracked types at compile time and initializes new instances after construction
	/// </summary>
	[PortableFormatter, Serializable]
	public class MonInstanceAspect : InstanceLevelAspect
	{
		/// <summary>
		/// Type the aspect was applied to; set in CompileTimeInitialize and compared in OnEntry.
		/// </summary>
		private Type _appliedTo;
		private bool _isJsonConstructor;
		/// <summary>
		/// Set only when the constructing instance's type matches _appliedTo, so an aspect on a
		/// base type does nothing for derived instances.
		/// </summary>
		private bool _applied;

		#region CompileTimeValidation & CompileTimeInitialize

		/// <summary>
		/// Validation of type.
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		public override bool CompileTimeValidate(Type type)
		{
			MonAspectUtils.ValidateDeclaringTypeForChangeTracking(type);

			if (type.IsAbstract)
				return false;

			// Any public instance constructor fails the build, so tracked types can only have
			// non-public constructors.
			if (type.GetConstructors(BindingFlags.Public | BindingFlags.Instance).Length > 0)
				throw new InvalidOperationException(
					string.Format(Resources.Error_MonInstanceAspect_ClassHasPublicConstructor, type.Name));

			return base.CompileTimeValidate(type);
		}

		private static void CheckClassPropertiesMetadata(Type type, PropertyDescriptorCollection propertyCollection)
		{
			// The metadata check covers only the listed types, store providers and devices; every
			// other type returns here unchecked.
			if (type != typeof(MonTag)
				&& type != typeof(MonLocalClientAccessInfo)
				&& type != typeof(MonTimeSeries)
				&& type != typeof(MonExpression)
				&& type != typeof(MonDataTrigger)
				&& type != typeof(MonPeriodicTrigger)
				&& type != typeof(MonMethodInputArgument)
				&& type != typeof(MonMethodOutputArgument)
				&& !typeof(IMonStoreProvider).IsAssignableFrom(type)
				&& type != typeof(MonModule)
				&& type != typeof(MonRole)
				&& type != typeof(MonUser)
				&& type != typeof(MonOpcUaManager)
				&& type != typeof(MonOpcUaAlias)
				&& !typeof(IMonDeviceBase).IsAssignableFrom(type))
				return;


			//Check for each public property if there is metadata
			var descriptors = propertyCollection
				.Cast<PropertyDescriptor>()
				.Where(x => x.Attributes.OfType<MonIgnoreMetadataAttribute>().FirstOrDefault() == null).ToList();

			var list = MonObjectMetadata.GetPropertiesOrderedList(type);

			foreach (var pd in descriptors)
			{
				// The map is looked up for the property's declaring component type, so an
				// inherited property must appear in its declaring type's map, not the derived
				// one's.
				var map = MonObjectMetadata.GetPropertiesMap(pd.ComponentType, false, out var mapName);
				if (!map.TryGetValue(pd.Name,
					out var objectPropertyMetadata))
					throw new InvalidOperationException(
						$"Property {type.Name}.{pd.Name} is not presented in {mapName} map");

				if (objectPropertyMetadata.HasGuiEditor)
				{
					// A property with a GUI editor must be named exactly once in this type's
					// ordered list; a name listed twice or missing throws.
					if (list.Count(x => x == pd.Name) != 1)
						throw new InvalidOperationException("Property " + pd.Name + " is not defined in ordered list (" +
															type.Name + ") or defined more than once");
				}
			}
		}

		// Checks related to the strict creating and attaching of child properties.
		private void CheckClassPropertiesChildAttribute(Type type, PropertyDescriptorCollection propertyCollection)
		{
			if (typeof(IMonPropertyReferenceInfo).IsAssignableFrom(type))
				return;

			// Properties holding tracked objects or sequences of them must be marked as child
			// containers, object references or JSON-ignored; all unmarked ones are reported
			// together, comma-separated, in one exception.
			var trackedObjectProperties = propertyCollection.Cast<PropertyDescriptor>()
				.Where(pd => typeof(IMonTrackingObject).IsAssignableFrom(pd.PropertyType)
					  || typeof(IEnumerable<IMonTrackingObject>).IsAssignableFrom(pd.PropertyType));

			var loopProperties = trackedObjectProperties
				.Where(pd =>
				{
					var attributes = pd.Attributes.OfType<Attribute>().ToArray();

					return !attributes.Any(atr => atr is JsonIgnoreAttribute || atr is MonChildContainerAttribute || atr is MonObjectReferenceAttribute);
				})
				.ToArray();

			if (loopProperties.Length != 0)
			{
				var propertyNames = string.Join(",", loopProperties.Select(x => x.Name));
				throw new InvalidOperationException(
					string.Format("For type {0}, attribute {1} (or {2}) is not specified for the following properties: {3}",
						type.Name, nameof(MonChildContainerAttribute), nameof(MonObjectReferenceAttribute), propertyNames));
			}
		}

		private void CheckJsonSerializationSettingsAttribute(Type type, PropertyDescriptorCollection propertyCollection)
		{
			var foundMemberSettingsAttribute = propertyCollection.Cast<PropertyDescriptor>()
				.Any(propertyDescriptor => propertyDescriptor.Attributes.OfType<MonJsonMemberSettingsAttribute>().Any());

			// Both sides must agree: a property with MonJsonMemberSettingsAttribute requires the
			// type to implement IMonContainsJsonMemberSettings, and implementing it requires at
			// least one such property.
			if ((foundMemberSettingsAttribute && !typeof(IMonContainsJsonMemberSettings).IsAssignableFrom(type)) ||
				(!foundMemberSettingsAttribute && typeof(IMonContainsJsonMemberSettings).IsAssignableFrom(type)))
				throw new InvalidOperationException($"An {nameof(MonJsonMemberSettingsAttribute)} attribute was found in the {type.FullName} type, but the type was not implemented {nameof(IMonContainsJsonMemberSettings)} or vice versa");
		}

		/// <summary>
		/// Checks if you specify metadata and write that they are unique.
		/// Checks that all references to child classes are correct.
		/// </summary>
		public override void CompileTimeInitialize(Type type, AspectInfo aspectInfo)
		{
			_appliedTo = type;

			// CompileTimeValidate already returns false for abstract types; this guard also keeps
			// the checks off them.
			if (!_appliedTo.IsAbstract)
			{
				var properties = TypeDescriptor.GetProperties(type);
				CheckClassPropertiesMetadata(type, properties);
				CheckClassPropertiesChildAttribute(type, properties);
				CheckJsonSerializationSettingsAttribute(type, properties);
			}
		}
		#endregion CompileTimeValidation & CompileTimeInitialize

		#region OnEntry

		/// <summary>
		/// Remembers whether the entered constructor is a JSON constructor
		/// </summary>
		/// <param name="args"></param>
		[OnMethodEntryAdvice, MulticastPointcut(MemberName = ".ctor")]
		[DebuggerStepThrough]
		public void OnEntry(MethodExecutionArgs args)
		{
			// Constructors of every type carrying the aspect run for one instance. Comparing the
			// instance's runtime type, passed through GetGenericTypeDefinition, with _appliedTo
			// lets only the aspect applied to the instance's own type act.
			var genericTypeDefinition = MonReflectionUtils.GetGenericTypeDefinition(Instance.GetType());

			if (_appliedTo != genericTypeDefinition)
				return;
			
			_applied = true;

			var jsonConstructorAttribute = args.Method.GetCustomAttributes(typeof(JsonConstructorAttribute), false)
				.Cast<JsonConstructorAttribute>().FirstOrDefault();

			// When a JSON constructor is entered, OnInstanceConstructed skips initialization for
			// that instance.
			_isJsonConstructor = jsonConstructorAttribute != null;
		}

		/// <summary>
		/// Invoked after the instance has been constructed.
		/// </summary>
		[OnInstanceConstructedAdvice, DebuggerStepThrough]
		public void OnInstanceConstructed()
		{
			if (!_applied)
				return;
			
			if (_isJsonConstructor)
				return;

			var context = ((IMonContextDependent)Instance).Context;
			((IMonTrackingObjectInternal)Instance).Initialized(MonInitializationOrigin.NewInstance);

			((IMonProvideObjectMetaInfo)Instance).MetaInfo.IsInitialized = true;

			// Checked only after initialization, so when this throws the instance is already
			// marked initialized.
			if (context.ChangeTracker.CurrentMode != MonChangeTrackerMode.Tracking)
				throw new SomethingWentWrongException(Resources
					.Error_MonInstanceAspect_IllegalBehaviorTrackerIsSuspended);
		}

		#endregion OnEntry
	}
}
