using System.Collections.Generic;
using Briretec.Common.Utils;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    /// <summary>
    /// The prototype of a columnar address: the column set that picks the rows, on top of the
    /// field, cursor mode and row index of a data set address.
    /// </summary>
    public abstract class MonColumnarAddressPrototype<TOrigin> : MonAbstractSetAddressPrototype<TOrigin>,
        IMonColumnarAddressPrototype where TOrigin : IMonColumnarAddress
    {
        protected MonColumnarAddressPrototype(TOrigin original, MonPrototypeSettings settings)
            : base(original, settings)
        {
            ColumnSet = original.ColumnSet;
        }

        protected MonColumnarAddressPrototype(IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings,
            MonDataType dataType)
            : base(childPrototypes, settings, dataType)
        {
        }

        public MonColumnSet ColumnSet { get; set; }

        protected override void Fill(TOrigin newObject)
        {
            base.Fill(newObject);
            newObject.ColumnSet = ColumnSet;
        }

        /// <summary>
        /// Two prototypes with no column set, or with equal column sets, name the same rows.
        /// </summary>
        protected override void EqualsCore(IMonDataAddressPrototype prot, MonImmutableFalse trigger)
        {
            base.EqualsCore(prot, trigger);
            trigger.Cast<MonColumnarAddressPrototype<TOrigin>>(this, prot)
                .ShouldFalseWhen(o => o.ColumnSet);
        }

        protected override void GetHashCodeCore(IList<object> objects)
        {
            base.GetHashCodeCore(objects);
            objects.Add(ColumnSet);
        }

        public override string ToString()
        {
            return MonColumnarAddress<IMonColumnarAddressPrototype>.ToDisplayText(this, MonExpressionDisplayOptions.Default);
        }
    }
}
