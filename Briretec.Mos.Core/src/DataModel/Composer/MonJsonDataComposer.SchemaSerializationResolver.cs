/*
 * A Newtonsoft.Json contract resolver that keeps only a narrow set of properties, chosen by the
 * flags of a MonSchemaSerializationMode. Types implementing IMonTrackingObject get contracts
 * without reference preservation. CreateProperty returns null, which drops the member, for
 * everything except Stamp or ID when their flag is set and tracking objects or collections marked
 * with MonChildContainerAttribute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.ObjectModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Briretec.Mos.Core.DataModel.Composer
{
    public class MonSchemaSerializationContractResolver : DefaultContractResolver
    {
        private readonly MonSchemaSerializationMode _mode;

        public MonSchemaSerializationContractResolver(MonSchemaSerializationMode mode)
        {
            _mode = mode;
        }

        protected override JsonContract CreateContract(Type objectType)
        {
            JsonContract contract = base.CreateContract(objectType);

            if (typeof(IMonTrackingObject).IsAssignableFrom(objectType))
            {
                // Such objects are written inline rather than as reference ids.
                contract.IsReference = false;
            }

            return contract;
        }

        protected override JsonProperty CreateProperty(
            System.Reflection.MemberInfo member,
            MemberSerialization memberSerialization)
        {
            JsonProperty property = base.CreateProperty(member, memberSerialization);

            if (property.Ignored)
            {
                return null;
            }

            // Types listed in MonJsonDataComposer.IgnoredTypes are excluded before any flag is
            // checked, even when they are named Stamp or ID.
            if (MonJsonDataComposer.IgnoredTypes.Contains(property.PropertyType))
            {
                return null;
            }

            // Matching uses the exact serialized property name.
            if (_mode.HasFlag(MonSchemaSerializationMode.Stamp))
            {
                if (property.PropertyName == "Stamp")
                {
                    return property;
                }
            }

            if (_mode.HasFlag(MonSchemaSerializationMode.Identifier))
            {
                if (property.PropertyName == "ID")
                {
                    return property;
                }
            }

            bool isTracking = typeof(IMonTrackingObject).IsAssignableFrom(property.PropertyType);
            // Also matches a List of a class that implements the interface, through covariance.
            bool isTrackingCollection = typeof(IEnumerable<IMonTrackingObject>).IsAssignableFrom(property.PropertyType);
            // The lookup includes inherited attributes; without the attribute, even tracking
            // properties are dropped.
            var monChildContainerAttribute = property.AttributeProvider.GetAttributes(typeof(MonChildContainerAttribute), true).FirstOrDefault();

            if ((isTracking || isTrackingCollection) && monChildContainerAttribute != null)
            {
                return property;
            }

            return null;
        }
    }
}
