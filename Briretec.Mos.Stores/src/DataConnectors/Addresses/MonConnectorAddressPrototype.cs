/*
 * Adds a connector qualifier to a data address prototype. The qualifier is copied from the
 * original address, written back in Fill, and then compared and hashed after the fields of the
 * base class. The DataType override keeps the base storage and only attaches the connector
 * data-type validation attribute.
 */
using System.Collections.Generic;
using Briretec.Common.Utils;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Stores.DataConnectors.Validation;

namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    public abstract class MonConnectorAddressPrototype<TOrigin> : MonDataAddressPrototype<TOrigin>,
        IMonConnectorAddressPrototype where TOrigin : IMonConnectorAddress
    {
        protected MonConnectorAddressPrototype(TOrigin original, MonPrototypeSettings settings) : base(original,
            settings)
        {
            // Runs after the base constructor has copied the inherited fields from the same
            // original.
            Qualifier = original.Qualifier;
        }

        protected MonConnectorAddressPrototype(IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings,
            MonDataType dataType)
            : base(childPrototypes, settings, dataType) { }

        protected override void Fill(TOrigin newObject)
        {
            base.Fill(newObject);
            newObject.Qualifier = Qualifier;
        }

        /// <summary>
        /// Qualifier is checked after the base comparison, so a mismatch there or in any base field
        /// makes the prototypes unequal.
        /// </summary>
        protected override void EqualsCore(IMonDataAddressPrototype prot, MonImmutableFalse trigger)
        {
            base.EqualsCore(prot, trigger);
            trigger.Cast<MonConnectorAddressPrototype<TOrigin>>(this,
                    prot)
                .ShouldFalseWhen(o => o.Qualifier);
        }

        protected override void GetHashCodeCore(IList<object> objects)
        {
            base.GetHashCodeCore(objects);
            // Qualifier is appended after the base values, matching the order used in EqualsCore.
            objects.Add(Qualifier);
        }

        /// <summary>
        /// Overridden only to carry this validation attribute. Both the getter and the setter go
        /// straight to the base property.
        /// </summary>
        [MonConnectorAddressDataTypeValidation]
        public override MonDataType DataType
        {
            get => base.DataType;
            set => base.DataType = value;
        }

        #region Optimize

        private MonConnectorAddressQualifier mQualifier;

        #endregion

        public MonConnectorAddressQualifier Qualifier
        {
            get => mQualifier;
            set => mQualifier = value;
        }
    }
}
