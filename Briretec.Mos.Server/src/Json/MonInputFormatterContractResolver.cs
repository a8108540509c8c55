/*
 * Extends Json.NET's default contract resolver for update requests. It removes the 'ID' property
 * from types derived from MonStampIdObject so incoming JSON cannot set it, and it gives every
 * deserialized tracking object the context last passed to SpecifyContext.
 */
using System;
using System.Linq;
using Briretec.Mos.Core;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Utils;
using Newtonsoft.Json.Serialization;

namespace Briretec.Mos.Server.Json {
    public class MonInputFormatterContractResolver : DefaultContractResolver
    {
        private IMonContext _context;
        /// <summary>
        /// Reads _context when each object finishes deserializing, not when the contract is built,
        /// so the context set for the current request is the one used.
        /// </summary>
        private void DoDeserializedCallback(object obj, System.Runtime.Serialization.StreamingContext context)
        {
            if (obj is IMonTrackingObjectInternal trackingObject) {
                trackingObject.SetContext(_context);
            }
        }

        protected override JsonContract CreateContract(Type objectType)
        {
            JsonContract contract = base.CreateContract(objectType);
            if (MonReflectionUtils.IsSubclassOfRawGeneric(typeof(MonStampIdObject<,,>), objectType)) {
                JsonObjectContract objectContract = (JsonObjectContract) contract;
                // First throws if such a type has no property named exactly 'ID'.
                JsonProperty idProperty = objectContract.Properties.First(x => x.PropertyName == "ID");
                objectContract.Properties.Remove(idProperty);
            }
            // The base resolver caches contracts per type, so this callback is added once for each
            // type.
            contract.OnDeserializedCallbacks.Add(DoDeserializedCallback);
            return contract;
        }

        public void SpecifyContext([Briretec.Mos.Core.Annotations.NotNull] IMonContext context)
        {
            _context = context ?? throw new ArgumentNullException(nameof(context));
        }
    }
}
