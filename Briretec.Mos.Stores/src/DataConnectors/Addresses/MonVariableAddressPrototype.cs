/*
 * Prototype base for variable addresses. It snapshots Ident from the live address and compares and
 * hashes by it. It copies Ident back onto newly created objects, and it reports read-current and
 * all write modes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Briretec.Common.Utils;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Transactions;
using Newtonsoft.Json;

namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    #region MonVariableAddressPrototype Definition

    public abstract class MonVariableAddressPrototype<TOrigin> : MonSpecificConnectorAddressPrototype<TOrigin>,
        IMonVariableAddressPrototype where TOrigin : IMonVariableAddress
    {
        protected MonVariableAddressPrototype(TOrigin original, MonPrototypeSettings settings) : base(original,
            settings)
        {
            // Only this constructor copies Ident. The JSON constructor leaves it null until the
            // property is set.
            Ident = original.Ident;
        }

        protected MonVariableAddressPrototype(IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings,
            MonDataType dataType) : base(childPrototypes, settings, dataType)
        {
        }

        public string Ident { get; set; }

        protected override void EqualsCore(IMonDataAddressPrototype prot, MonImmutableFalse trigger)
        {
            base.EqualsCore(prot, trigger);
            // Adds an ordinal, case-sensitive Ident check on top of the base prototype equality.
            trigger
                .Cast<MonVariableAddressPrototype<TOrigin>>(this, prot)
                .ShouldFalseWhen((f, s) => string.Equals(f.Ident, s.Ident, StringComparison.Ordinal));
        }

        protected override void GetHashCodeCore(IList<object> objects)
        {
            base.GetHashCodeCore(objects);
            // Keeps the hash consistent with EqualsCore, since equal Idents contribute the same
            // value.
            objects.Add(Ident);
        }

        protected override void Fill(TOrigin newObject)
        {
            base.Fill(newObject);
            // Runs after the base fill, so the prototype's Ident is the value left on the new
            // object.
            newObject.Ident = Ident;
        }

        public override string ToString()
        {
            // Reuses the address display format, so a prototype prints the same var="..." text as
            // its live address.
            return MonVariableAddress<IMonVariableAddressPrototype>.ToDisplayText(this);
        }

        #region ISupportedOperations Members

        public override MonAddressReadModes SupportedReadModes => MonAddressReadModes.Current;

        /// <summary>
        /// Complementing None sets every flag bit, so every write mode is reported as supported.
        /// </summary>
        public override MonAddressWriteModes SupportedWriteModes => ~MonAddressWriteModes.None;

        #endregion
    }

    #endregion
}
