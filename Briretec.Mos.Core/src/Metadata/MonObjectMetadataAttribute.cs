/*
 * Attribute that ties a required, non-null type (exposed as Class) to a property name (exposed as
 * Properties) and an optional name for the property order (exposed as PropertiesOrder).
 */
using System;

using Briretec.Mos.Core.Annotations;

namespace Briretec.Mos.Core.Metadata
{
    public class MonObjectMetadataAttribute : Attribute
    {
        public MonObjectMetadataAttribute([NotNull] Type @class, string propertyName, [CanBeNull] string propertyListMetaName = null)
        {
            Class = @class ?? throw new ArgumentNullException(nameof(@class));
            Properties = propertyName;
            PropertiesOrder = propertyListMetaName;
        }

        public Type Class { get; }

        public string Properties { get; }

        public string PropertiesOrder { get; }
    }
}
