/*
 * Builds Json.NET contracts that turn tracking objects into stamp-based JSON. Nested tracked
 * values are written by MonDecomposeConverter as "$loc" entries for child containers and "$ref"
 * entries otherwise. Every serialized tracking object also passes through a post-serialization
 * check of its state. For other members, MonJsonMemberSettingsAttribute can drop the member or
 * swap in a converter depending on the direction given at construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Briretec.Common.Infrastructure.Errors;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.Json;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Briretec.Mos.Core.DataModel.Composer
{
    public class MonDecomposeContractResolver : DefaultContractResolver
    {
        private readonly MonOperationDirection? _direction;

        public MonDecomposeContractResolver(MonOperationDirection direction)
        {
            _direction = direction;
        }

        /// <summary>
        /// Registered as an OnSerialized callback for every tracking type. It runs after an object
        /// has been written and throws if that object should not have been emitted.
        /// </summary>
        private void SerializationCallback(object obj, StreamingContext context)
        {
            if (obj is IMonTrackingObject trackingObject)
            {
                var state = ((IMonTrackingHelper)trackingObject).State;
                // Only objects whose current state is not New, Detached or Deleted may be
                // serialized.
                if (state.Current == MonObjectState.New ||
                    state.Current == MonObjectState.Detached ||
                    state.Current == MonObjectState.Deleted)
                {
                    throw new SomethingWentWrongException($"Bad object state {trackingObject.GetId()}, state = {state.Current}");
                }

                var trackingObjectInternal = (IMonTrackingObjectInternal)trackingObject;
                var stamp = trackingObjectInternal.Stamp;
                // This check skips a null stamp, so a missing stamp is caught further down by its
                // own error instead.
                if (stamp != null && (stamp.SerialNumber == MonObjectStamp.UNDEFINED || stamp.SerialNumber == MonObjectStamp.INITIAL))
                {
                    var inconsistentObjectPath = MonPathUtils.GetObjectWeakPath(trackingObjectInternal).AsText();
                    throw new SomethingWentWrongException($"Bad serial number in object stamp {inconsistentObjectPath}, sn = {stamp.SerialNumber}");
                }

                if (trackingObjectInternal.IsLocal)
                {
                    throw new SomethingWentWrongException("Attempt to serialize local object");
                }

                if (trackingObjectInternal.Stamp == null)
                {
                    throw new SomethingWentWrongException("Attempt to serialize object without stamp");
                }

                // An object that does not implement IMonValidationMetaProvider skips this check.
                var provider = trackingObject as IMonValidationMetaProvider;
                if (provider != null && provider.ValidationInProgress)
                {
                    var issueObjectPath = MonPathUtils.GetObjectWeakPath(trackingObjectInternal).AsText();
                    throw new SomethingWentWrongException($"The object is in validation state, id = '{issueObjectPath}'");
                }
            }
        }

        protected override JsonObjectContract CreateObjectContract(Type objectType)
        {
            var contract = base.CreateObjectContract(objectType);

            // Contracts for non-tracking types are returned unchanged.
            if (typeof(IMonTrackingObject).IsAssignableFrom(objectType))
            {
                if (MonReflectionUtils.IsSubclassOfRawGeneric(typeof(MonStampIdObject<,,>), objectType))
                {
                    // First throws if a MonStampIdObject subclass has no property named "ID". When
                    // one exists, it is removed from the output.
                    var jsonProperty = contract.Properties.First(x => x.PropertyName == "ID");
                    contract.Properties.Remove(jsonProperty);
                }

                // Turning off IsReference stops Json.NET from writing its own $id/$ref markers for
                // these objects.
                contract.IsReference = false;
                contract.OnSerializedCallbacks.Add(SerializationCallback);
            }

            return contract;
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var property = base.CreateProperty(member, memberSerialization);
            // Ignored members, and members whose type is in MonJsonDataComposer.IgnoredTypes,
            // return null instead of a property.
            if (property.Ignored)
            {
                return null;
            }

            if (MonJsonDataComposer.IgnoredTypes.Contains(property.PropertyType))
            {
                return null;
            }

            var isTracked = typeof(IMonTrackingObject).IsAssignableFrom(property.PropertyType);
            // A collection qualifies only if it is assignable to IEnumerable<IMonTrackingObject>,
            // for example a List of a tracking type through covariance.
            var isEnumerable = typeof(IEnumerable<IMonTrackingObject>).IsAssignableFrom(property.PropertyType);
            if (isTracked || isEnumerable)
            {
                // A MonChildContainerAttribute on the member selects Location mode; without it,
                // Reference mode is used.
                var metaChildContainer = property.AttributeProvider.GetAttributes(typeof(MonChildContainerAttribute), true).FirstOrDefault();
                var customConverter = new MonDecomposeConverter(metaChildContainer != null ?
                    MonDecomposeSerializationConverterMode.Location :
                    MonDecomposeSerializationConverterMode.Reference);
                // A single tracked value gets the converter directly. A collection gets it per
                // item, so each element is written as its own stamp object. A type that is both
                // tracked and enumerable takes the first branch.
                if (isTracked)
                {
                    property.Converter = customConverter;
                }
                else
                {
                    property.ItemConverter = customConverter;
                }
            }
            else
            {
                var memberSettingsAttribute = (MonJsonMemberSettingsAttribute)member.GetCustomAttributes(typeof(MonJsonMemberSettingsAttribute), true).FirstOrDefault();
                if (memberSettingsAttribute != null)
                {
                    // ServerToClient and Client both count as client-facing, while ClientToServer
                    // and Server count as server-facing. Each direction value therefore matches at
                    // most one of the two blocks.
                    if (_direction == MonOperationDirection.ServerToClient || _direction == MonOperationDirection.Client)
                    {
                        if (memberSettingsAttribute.IgnoreSerializationForClient)
                        {
                            // Ignoring wins over the converter, so a converter type set on the
                            // attribute is not created for a member that is ignored in this
                            // direction.
                            property.Ignored = true;
                        }
                        else if (memberSettingsAttribute.ClientConverter != null)
                        {
                            // The converter type is created through Activator, so it needs a
                            // public parameterless constructor.
                            property.Converter = (JsonConverter)Activator.CreateInstance(memberSettingsAttribute.ClientConverter);
                        }
                    }

                    if (_direction == MonOperationDirection.ClientToServer || _direction == MonOperationDirection.Server)
                    {
                        if (memberSettingsAttribute.IgnoreSerializationForServer)
                        {
                            property.Ignored = true;
                        }
                        else if (memberSettingsAttribute.ServerConverter != null)
                        {
                            property.Converter = (JsonConverter)Activator.CreateInstance(memberSettingsAttribute.ServerConverter);
                        }
                    }
                }
            }

            return property;
        }
    }
}
