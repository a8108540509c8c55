/*
 * Immutable event data for a tag value change: the address, a precomputed address hash code, the
 * order of the source values and the list of raw value states.
 */
using System;
using System.Collections.Generic;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;

namespace Briretec.Mos.Core.Tags.Runtime
{
    public sealed class MonTagValueChangedArgs
    {
        public MonTagValueChangedArgs(
            IMonDataAddressPrototype address,
            int addressHashCode,
            IReadOnlyList<MonRawValueState> values,
            MonSourceValuesOrder sourceOrder)
        {
            // values is checked before address, so when both are null the exception names values.
            if (values == null)
            {
                throw new ArgumentNullException(nameof(values));
            }
            Address = address ?? throw new ArgumentNullException(nameof(address));
            AddressHashCode = addressHashCode;
            SourceOrder = sourceOrder;
            Values = values;
        }

        public int AddressHashCode { get; }

        public MonSourceValuesOrder SourceOrder { get; }

        public IMonDataAddressPrototype Address { get; }

        public IReadOnlyList<MonRawValueState> Values { get; }

        /// <summary>
        /// Returns the final element of Values; the list must not be empty, since a count of 0
        /// would read index -1.
        /// </summary>
        public MonRawValueState LastValue
        {
            get
            {
                var list = Values;
                return list[list.Count - 1];
            }
        }
    }
}
