/*
 * Builds Json.NET contracts for sending objects in one direction. Every contract gets a check that
 * runs after serialization. It throws if a tracked object is new, detached or deleted, has
 * generation -1, is local, or has no stamp. Types derived from MonStampIdObject drop their ID
 * property. Members marked with MonJsonMemberSettingsAttribute are either ignored or given a
 * converter, depending on whether the direction is on the client side or the server side.
 */
using System;
using System.Linq;
using System.Reflection;
using Briretec.Common.Infrastructure.Errors;
using Briretec.Mos.Core.DataModel;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Briretec.Mos.Core.Json
{
    public class MonJsonSerializationContractResolver : DefaultContractResolver
    {
        private readonly MonOperationDirection? _direction;
        private readonly SerializationCallback _serializingCallback;
        private readonly SerializationCallback _serializedCallback;
        /// <summary>
        /// Holds the contract most recently created; CreateContract both sets it and returns it.
        /// </summary>
        private JsonContract _currentContract;

        public MonJsonSerializationContractResolver(MonOperationDirection direction) 
        {
            _direction = direction;
            // Does nothing, but it is still added to the serializing callbacks of every contract.
            _serializingCallback = (o, s) =>
            {
            };

            // Runs after an object has been written, so an invalid object makes the whole
            // serialize call fail with SomethingWentWrongException.
            _serializedCallback = (o, s) =>
            {
                if (o is IMonTrackingHelper helper)
                {
                    if (helper.State.Current == MonObjectState.New || helper.State.Current == MonObjectState.Detached || helper.State.Current == MonObjectState.Deleted)
                    {
                        throw new SomethingWentWrongException(Resources.Error_Common_InconsistentObjectState);
                    }
                }

                if (o is IMonTrackingObjectInternal tracking)
                {
                    // A generation of -1 is rejected, and the message carries the object's ID and
                    // object type.
                    if (tracking.Generation == -1)
                    {
                        throw new SomethingWentWrongException(string.Format(Resources.Error_MonJsonSerializationContractResolver_MonJsonSerializationContractResolver_Generation_not_specified, tracking.GetId() + " (" + tracking.ObjectType + ")"));
                    }

                    if (tracking.IsLocal)
                    {
                        throw new SomethingWentWrongException(Resources.Error_MonJsonSerializationContractResolver_AttemptToSerializationLocalObject);
                    }

                    if (tracking.Stamp == null)
                    {
                        throw new SomethingWentWrongException(Resources.Error_MonJsonSerializationContractResolver_Attempt_to_serialization_object_without_stamp);
                    }
                }
            };
        }

        protected override JsonContract CreateContract(Type objectType)
        {
            _currentContract = base.CreateContract(objectType);

            if (MonReflectionUtils.IsSubclassOfRawGeneric(typeof(MonStampIdObject<,,>), objectType))
            {
                var baseContract = (JsonObjectContract)_currentContract;
                // First throws if the contract has no property named ID.
                var prop = baseContract.Properties.First(x => x.PropertyName == nameof(IMonUniqueObject<int>.ID));
                baseContract.Properties.Remove(prop);
            }

            _currentContract.OnSerializingCallbacks.Add(_serializingCallback);
            _currentContract.OnSerializedCallbacks.Add(_serializedCallback);



            return _currentContract;

        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var prop = base.CreateProperty(member, memberSerialization);

            // Attributes inherited from base members count, and only the first one found is used.
            var settings = (MonJsonMemberSettingsAttribute)member.GetCustomAttributes(typeof(MonJsonMemberSettingsAttribute), true).FirstOrDefault();
            if (settings != null)
            {
                // ServerToClient and Client use the client-side settings; ClientToServer and
                // Server use the server-side ones. Being ignored takes precedence, so an ignored
                // member never gets a converter.
                if (_direction == MonOperationDirection.ServerToClient || _direction == MonOperationDirection.Client)
                {
                    if (settings.IgnoreSerializationForClient)
                    {
                        prop.Ignored = true;
                    }
                    else if (settings.ClientConverter != null)
                    {
                        // Each property gets its own new converter instance built with the
                        // parameterless constructor; Activator throws if the type has no such
                        // constructor.
                        prop.Converter = (JsonConverter)Activator.CreateInstance(settings.ClientConverter);
                    }
                }

                if (_direction == MonOperationDirection.ClientToServer || _direction == MonOperationDirection.Server)
                {
                    if (settings.IgnoreSerializationForServer)
                    {
                        prop.Ignored = true;
                    }
                    else if (settings.ServerConverter != null)
                    {
                        prop.Converter = (JsonConverter)Activator.CreateInstance(settings.ServerConverter);
                    }
                }
            }

            return prop;
        }
    }
}
