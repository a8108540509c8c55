/*
 * Adds an abstract connector type to connector address prototypes and includes it in equality and
 * the hash. It is checked before all base fields, not after them. Both supported read and write
 * modes are declared as Any.
 */
using System.Collections.Generic;
using Briretec.Common.Utils;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    public abstract class
        MonSpecificConnectorAddressPrototype<TOrigin> : MonConnectorAddressPrototype<TOrigin>,
            IMonSpecificConnectorAddressPrototype where TOrigin : IMonConnectorAddress
    {
        public abstract MonConnectorType ConnectorType { get; }

        protected MonSpecificConnectorAddressPrototype(TOrigin original, MonPrototypeSettings settings)
            : base(original, settings) { }

        protected MonSpecificConnectorAddressPrototype(IMonObjectPrototype[] childPrototypes,
            MonPrototypeSettings settings, MonDataType dataType)
            : base(childPrototypes, settings, dataType) { }

        protected override void EqualsCore(IMonDataAddressPrototype prot, MonImmutableFalse trigger)
        {
            // ConnectorType is compared before the base call, so prototypes of different connector
            // types differ before any base field is examined.
            trigger.Cast<MonSpecificConnectorAddressPrototype<TOrigin>>(this, prot)
                .ShouldFalseWhen(o => o.ConnectorType);
            base.EqualsCore(prot, trigger);
        }

        protected override void GetHashCodeCore(IList<object> objects)
        {
            // Example: for a set address prototype the hash list becomes ConnectorType, then the
            // data address values, then Qualifier, then CursorMode, then RowIndex if the mode
            // needs it, then FieldName.
            objects.Add(ConnectorType);
            base.GetHashCodeCore(objects);
        }

        public override MonAddressReadModes SupportedReadModes => MonAddressReadModes.Any;
        public override MonAddressWriteModes SupportedWriteModes => MonAddressWriteModes.Any;
    }
}
