/*
 * Builds Json.NET contracts for loading data. Each deserialized object is recorded and given the
 * context. When a MonJsonData finishes, it receives every object loaded so far and is then told it
 * was loaded through Jsoned. Types derived from MonStampIdObject have the ID property taken out of
 * their contract, so ID is not read into them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Briretec.Mos.Core.DataModel;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Utils;
using Newtonsoft.Json.Serialization;

namespace Briretec.Mos.Core.Json
{
    public class MonDataLoadingContractResolver : DefaultContractResolver
    {
        /// <summary>
        /// Grows for the whole life of the resolver. Objects are appended in the order their
        /// deserialization completes, and each MonJsonData gets a copy of the list as it stands at
        /// that moment.
        /// </summary>
        private readonly List<object> _deserializedObjects = new List<object>();
        private readonly SerializationCallback _deserializedCallback;
        private readonly IMonContext _context;

        public MonDataLoadingContractResolver([NotNull]IMonContext context)
        {
            _context = context ?? throw new ArgumentNullException(nameof(context));
            _deserializedCallback = (obj, s) =>
            {
                _deserializedObjects.Add(obj);

                (obj as IMonTrackingObjectInternal)?.SetContext(_context);
                if (obj is MonJsonData jsonData)
                {
                    jsonData.SetAllObjects(_deserializedObjects.ToArray());
                    jsonData.Jsoned();
                }
            };
        }

        protected override JsonContract CreateContract(Type objectType)
        {
            var result = base.CreateContract(objectType);
            if (MonReflectionUtils.IsSubclassOfRawGeneric(typeof(MonStampIdObject<,,>), objectType))
            {
                var baseContract = (JsonObjectContract)result;
                // First throws if the contract has no property named ID.
                var prop = baseContract.Properties.First(x => x.PropertyName == nameof(IMonUniqueObject<int>.ID));
                baseContract.Properties.Remove(prop);
            }

            result.OnDeserializedCallbacks.Add(_deserializedCallback);
            return result;
        }
    }
}
