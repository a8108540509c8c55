/*
 * Contract resolver that adds one shared after-deserialization callback to every contract it
 * creates. That callback adds each deserialized object to a private list and, when the object
 * implements IMonTrackingObjectInternal, sets on it the context given to the constructor.
 */
using System;
using System.Collections.Generic;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Briretec.Mos.Core.Json
{
    public class MonTransactionDescriptorsContractResolver : DefaultContractResolver
    {
        private readonly List<object> _deserializedObjects = new List<object>();
        private readonly SerializationCallback _deserializedCallback;
        private readonly IMonContext _context;

        public MonTransactionDescriptorsContractResolver([NotNull]IMonContext context)
        {
            _context = context ?? throw new ArgumentNullException(nameof(context));
            _deserializedCallback = (o, s) =>
                {
                    _deserializedObjects.Add(o);
                    (o as IMonTrackingObjectInternal)?.SetContext(_context);
                };
        }

        protected override JsonContract CreateContract(Type objectType)
        {
            var result = base.CreateContract(objectType);
            // Added after the base contract is built, so this callback runs alongside any
            // deserialized callbacks the base resolver already placed on the contract.
            result.OnDeserializedCallbacks.Add(_deserializedCallback);
            return result;
        }

        public void DoDeserializedCallback()
        {
        }
    }
}
