/*
 * Holds a prototype of an IOA data address, built either from an existing address or through
 * Json.NET deserialization. The IOA takes part in the hash, in equality and in filling new
 * objects, so two prototypes that differ only in IOA are not treated as equal.
 */
using System;
using System.Collections.Generic;
using Briretec.Common.Utils;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Validation;
using Newtonsoft.Json;

namespace Briretec.Mos.Devices.IEC60870.Addresses
{
    public abstract class MonIOADataAddressPrototype<TDataAddress> : MonDataAddressPrototype<TDataAddress>, 
        IMonIOADataAddressPrototype
        where TDataAddress : IMonIOADataAddress
    {
        protected MonIOADataAddressPrototype(TDataAddress original, MonPrototypeSettings settings)
            : base(original, settings)
        {
            // Copies the IOA after the base constructor has captured the rest of the original.
            IOA = original.IOA;
        }

        /// <summary>
        /// IOA is not a parameter, so it stays at 1 unless set later, as Json.NET does for a
        /// matching public property.
        /// </summary>
        [JsonConstructor]
        protected MonIOADataAddressPrototype(IMonObjectPrototype[] childPrototypes,
            MonPrototypeSettings settings,
            MonDataType dataType)
            : base(childPrototypes, settings, dataType)
        {
        }

        protected override void GetHashCodeCore(IList<object> objects)
        {
            base.GetHashCodeCore(objects);
            // Appended after the base values so the IOA contributes to the hash.
            objects.Add(IOA);
        }

        protected override void EqualsCore(IMonDataAddressPrototype prot, MonImmutableFalse trigger)
        {
            base.EqualsCore(prot, trigger);

            // IOA is compared only when the other prototype exposes one; otherwise it does not
            // affect the result.
            if (prot is IMonCommonIOADataAddress commonIOADataAddress)
            {
                trigger.TurnOffIf(() => IOA!= commonIOADataAddress.IOA);
            }
        }

        protected override void Fill(TDataAddress newObject)
        {
            base.Fill(newObject);
            // Called after base.Fill so the new address receives this prototype's IOA.
            newObject.IOA = IOA;
        }

        private uint _ioa = 1;
        [MonIntLessThanValidation(FieldName = "Information Object Address", Second = MonIEC60870DataAddressUtils.MAX_IOA)]
        [MonIntGreaterThanValidation(FieldName = "Information Object Address", Second = MonIEC60870DataAddressUtils.MIN_IOA)]
        public uint IOA
        {
            get => _ioa;
            set => _ioa = value;
        }
    }
}
