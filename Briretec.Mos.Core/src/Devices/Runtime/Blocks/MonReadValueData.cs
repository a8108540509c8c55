/*
 * Immutable record of one read result: the address read, its raw value state, and the tags bound
 * to that address.
 */
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.Devices.Runtime.Dispatchers;
using System.Collections.Generic;

namespace Briretec.Mos.Core.Devices.Runtime.Blocks
{
    public class MonReadValueData
    {
        /// <summary>
        /// Each argument is required, and a null throws ArgumentNullException, so none of the
        /// properties is ever null. The tags sequence is stored as passed and is not enumerated
        /// here.
        /// </summary>
        public MonReadValueData([NotNull] IMonDataAddressPrototype address, [NotNull] MonRawValueState value, [NotNull] IEnumerable<IMonSomeTag> tags)
        {
            Address = address ?? throw new System.ArgumentNullException(nameof(address));
            Value = value ?? throw new System.ArgumentNullException(nameof(value));
            Tags = tags ?? throw new System.ArgumentNullException(nameof(tags));
        }

        public IMonDataAddressPrototype Address { get; }
        public MonRawValueState Value { get; }
        public IEnumerable<IMonSomeTag> Tags { get; }
    }
}
