using System;
using System.Collections.Generic;
using System.Linq;
using Briretec.Common.Utils;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Stores.Connectors;
using Newtonsoft.Json;

namespace Briretec.Mos.Stores.Pgsql.DataAddresses
{
    /// <summary>
    /// Editable copy of a PostgreSQL connector address: its field, data type and tag pairs.
    /// </summary>
    public sealed class MonPgsqlConnectorTagAddressPrototype :
        MonDatabaseConnectorAddressPrototype<MonPgsqlConnectorTagAddress>,
        IMonCommonPgsqlConnectorTagAddress
    {
        internal MonPgsqlConnectorTagAddressPrototype(MonPgsqlConnectorTagAddress original, MonPrototypeSettings settings)
            : base(original, settings)
        {
        }

        [JsonConstructor]
        private MonPgsqlConnectorTagAddressPrototype(IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings, MonDataType dataType)
            : base(childPrototypes, settings, dataType)
        {
        }

        public MonPgsqlConnectorTagAddressPrototype(MonPrototypeSettings settings, [CanBeNull] MonPgsqlConnectorTagAddressTuplePrototype[] tuples)
            : this(tuples?.Cast<IMonObjectPrototype>().ToArray(), settings, MonPgsqlConnectorTagAddress.DefaultDataType)
        {
        }

        public MonPgsqlConnectorTagAddressPrototype(MonPrototypeSettings settings)
            : this(settings, null)
        {
        }

        protected override MonPgsqlConnectorTagAddress CreateObject(MonTag owner, MonSingleId newId, MonInstanceOptions options)
        {
            var result = new MonPgsqlConnectorTagAddress(owner.Context, DataType, options);
            // Binds the new address to its tag with this prototype's data type before it is returned.
            owner.SetDataAddressCore(result, DataType);
            return result;
        }

        protected override void EqualsCore(IMonDataAddressPrototype prot, MonImmutableFalse trigger)
        {
            base.EqualsCore(prot, trigger);
            if (!(prot is MonPgsqlConnectorTagAddressPrototype other))
            {
                trigger.TurnOff();
                return;
            }
            // Beyond the base checks, two prototypes match only when their tag sets are equal.
            trigger.TurnOffIf(() => !Equals(MonPgsqlConnectorUtils.GetAddressKey(this), MonPgsqlConnectorUtils.GetAddressKey(other)));
        }

        protected override void GetHashCodeCore(IList<object> objects)
        {
            base.GetHashCodeCore(objects);
            objects.Add(MonPgsqlConnectorUtils.GetAddressKey(this).GetHashCode());
        }

        public override string ToString()
        {
            return MonDatabaseConnectorUtils.GetDisplayText(this);
        }
    }
}
