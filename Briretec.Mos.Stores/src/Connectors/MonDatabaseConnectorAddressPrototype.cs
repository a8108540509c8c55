/*
 * Defines the shared prototype for database-connector data addresses by adding a field key to the
 * base address prototype. When a prototype is built from an existing address, the key is copied
 * from it. Fill then writes the key back into each new address. The key also takes part in
 * equality and hashing, so two prototypes that differ only in field key do not compare equal.
 * Child prototypes are exposed as tag address tuples.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Briretec.Mos.Core.Aspects;
using Briretec.Common.Utils;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Stores.Influx.Validation;

namespace Briretec.Mos.Stores.Connectors
{
    public abstract class MonDatabaseConnectorAddressPrototype<TAddress> : MonDataAddressPrototype<TAddress>, IMonDatabaseConnectorAddressPrototype where TAddress : IMonDatabaseConnectorAddress
    {
        protected MonDatabaseConnectorAddressPrototype(TAddress original, MonPrototypeSettings settings)
            : base(original, settings)
        {
            // The child-prototype constructor skips this step, so FieldKey keeps its default "v"
            // there.
            FieldKey = original.FieldKey;
        }

        protected MonDatabaseConnectorAddressPrototype(IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings, MonDataType dataType)
            : base(childPrototypes, settings, dataType)
        {
        }

        protected override void Fill(TAddress newObject)
        {
            base.Fill(newObject);
            // Runs after the base fill, so the built address takes this prototype's key.
            newObject.FieldKey = FieldKey;
        }

        protected override void EqualsCore(IMonDataAddressPrototype prot, MonImmutableFalse trigger)
        {
            base.EqualsCore(prot, trigger);

            var other = prot as IMonDatabaseConnectorAddressPrototype;
            if (other != null)
            {
                // Uses an ordinal comparison, so "v" and "V" count as different. If the other
                // prototype is not a connector prototype, only the base comparison applies.
                trigger.TurnOffIf(() => !string.Equals(FieldKey, other.FieldKey, StringComparison.Ordinal));
            }
        }

        protected override void GetHashCodeCore(IList<object> objects)
        {
            base.GetHashCodeCore(objects);

            // Adding FieldKey here keeps the hash consistent with the equality check above.
            objects.Add(FieldKey);
        }

        public IMonCommonDatabaseConnectorTagAddressTuple[] GetTagAddressTuple()
        {
            // A null child list gives an empty array. A child that is not a tag tuple makes Cast
            // throw.
            return ChildPrototypes?.Cast<IMonCommonDatabaseConnectorTagAddressTuple>().ToArray()
                   ?? new IMonCommonDatabaseConnectorTagAddressTuple[0];
        }

        public override MonAddressReadModes SupportedReadModes => MonAddressReadModes.Enumerate | MonAddressReadModes.IndirectValue;

        public override MonAddressWriteModes SupportedWriteModes => MonAddressWriteModes.All;

        [MonIllegalCharactersValidation(FieldName = "Field key", IllegalCharacters = "%!@#$%^&*?/><,:;'\\|}]{[~`+=.")]
        [MonNotBeginOrEndWithSpaceValidation(FieldName = "Field key")]
        [MonBlankValidation(FieldName = "Field key")]
        public string FieldKey { get; set; } = "v";

        /// <summary>
        /// Overridden only to attach the Influx data-type validation. The getter and setter pass
        /// straight through to the base.
        /// </summary>
        [MonInfluxConnectorDataTypeValidation]
        public override MonDataType DataType
        {
            get => base.DataType;
            set => base.DataType = value;
        }
    }
}
