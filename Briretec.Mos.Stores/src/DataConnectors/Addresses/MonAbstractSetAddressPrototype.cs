/*
 * Carries a set address's cursor mode, row index and field name on its prototype. Each value is
 * copied from an existing address in one constructor and written back onto a new address in Fill.
 * All three take part in equality and in the hash, after the base class's fields. The row index
 * counts only when the cursor mode is ByIndex or ByIndexOrLast, and the equality and hash code
 * follow the same rule. An unknown cursor mode throws ArgumentOutOfRangeException in both.
 */
using System;
using System.Collections.Generic;
using Briretec.Common;
using Briretec.Common.Utils;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Stores.DataConnectors.Validation;

namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    public abstract class MonAbstractSetAddressPrototype<TOrigin> : MonSpecificConnectorAddressPrototype<TOrigin>,
        IMonAbstractSetAddressPrototype where TOrigin : IMonAbstractSetAddress
    {
        /// <summary>
        /// Copies the three set fields from the original after the base constructor has copied its
        /// own fields.
        /// </summary>
        protected MonAbstractSetAddressPrototype(TOrigin original, MonPrototypeSettings settings) : base(original,
            settings)
        {
            CursorMode = original.CursorMode;
            RowIndex = original.RowIndex;
            FieldName = original.FieldName;
        }

        /// <summary>
        /// Builds a prototype from child prototypes, leaving RowIndex, FieldName and CursorMode at
        /// their default values.
        /// </summary>
        protected MonAbstractSetAddressPrototype(IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings,
            MonDataType dataType)
            : base(childPrototypes, settings, dataType) { }

        protected override void EqualsCore(IMonDataAddressPrototype prot, MonImmutableFalse trigger)
        {
            base.EqualsCore(prot, trigger);
            // The condition on RowIndex depends on the mode, and it pairs with GetHashCodeCore,
            // which adds RowIndex only for ByIndex and ByIndexOrLast. FieldName is compared
            // ordinally, so case matters.
            trigger.Cast<MonAbstractSetAddressPrototype<TOrigin>>(this, prot)
                .ShouldFalseWhen(o => o.CursorMode)
                .ShouldFalseWhen(o => o.RowIndex, o => o.CursorMode switch
                {
                    MonDataSetAddressCursorMode.First => true,
                    MonDataSetAddressCursorMode.Last => true,
                    MonDataSetAddressCursorMode.All => true,
                    MonDataSetAddressCursorMode.ByIndex => false,
                    MonDataSetAddressCursorMode.ByIndexOrLast => false,
                    _ => throw new ArgumentOutOfRangeException(),
                })
                .ShouldFalseWhen((f, s) => string.Equals(f.FieldName, s.FieldName, StringComparison.Ordinal));
        }

        /// <summary>
        /// Example: ByIndex with row 3 appends ByIndex, 3 and FieldName after the base values.
        /// First with row 3 appends only First and FieldName, so the row is left out of the hash.
        /// </summary>
        protected override void GetHashCodeCore(IList<object> objects)
        {
            base.GetHashCodeCore(objects);
            objects.Add(CursorMode);
            switch (CursorMode)
            {
                case MonDataSetAddressCursorMode.First:
                case MonDataSetAddressCursorMode.Last:
                case MonDataSetAddressCursorMode.All:
                    break;
                case MonDataSetAddressCursorMode.ByIndex:
                case MonDataSetAddressCursorMode.ByIndexOrLast:
                    objects.Add(RowIndex);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            objects.Add(FieldName);
        }

        /// <summary>
        /// Copies the set fields onto the new address after the base Fill has set the inherited
        /// values.
        /// </summary>
        protected override void Fill(TOrigin newObject)
        {
            base.Fill(newObject);
            newObject.RowIndex = RowIndex;
            newObject.FieldName = FieldName;
            newObject.CursorMode = CursorMode;
        }

        #region Optimize

        private int mRowIndex;
        private string mFieldName;
        private MonDataSetAddressCursorMode mCursorMode;

        #endregion

        /// <summary>
        /// Declared new, so it hides an inherited RowIndex, and access through a base-typed
        /// reference reaches that member instead of this field.
        /// </summary>
        public new int RowIndex
        {
            get => mRowIndex;
            set => mRowIndex = value;
        }

        public string FieldName
        {
            get => mFieldName;
            set => mFieldName = value;
        }

        public MonDataSetAddressCursorMode CursorMode
        {
            get => mCursorMode;
            set => mCursorMode = value;
        }
    }
}
