/*
 * Describes a Modbus holding register that can later be built on a tag. A prototype can start
 * empty with the Word data type, be copied from an existing register, or be restored from JSON
 * with its saved data type. CreateObject turns the stored address fields into a live register.
 */
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Devices.Common;
using Newtonsoft.Json;
using System;

namespace Briretec.Mos.Devices.Modbus.Addresses
{
    [MonDataContract, MonUserCopyable]

    public sealed class MonHoldingRegisterPrototype : MonNumericRegisterPrototype
    {
        public MonHoldingRegisterPrototype(MonPrototypeSettings settings)
            : base(Array.Empty<IMonObjectPrototype>(), settings, MonDataType.Word)
        { }

        internal MonHoldingRegisterPrototype([NotNull]MonHoldingRegister original, MonPrototypeSettings settings)
            : base(original, settings)
        { }

        [JsonConstructor]
        private MonHoldingRegisterPrototype(MonPrototypeSettings settings, MonDataType dataType)
            : base(Array.Empty<IMonObjectPrototype>(), settings, dataType)
        { }

        protected override MonModbusDataAddress CreateObject(MonTag owner, MonSingleId newId, MonInstanceOptions options)
        {
            var container = new MonHoldingRegister(owner.Context, this.StartAddress, this.DataType, this.NumberOfElements, this.IsMsb, this.BitIndex, options);
            // Registers the new container as the owner tag's data address, using the prototype's
            // data type, before handing it back.
            owner.SetDataAddressCore(container, this.DataType);
            return container;
        }
    }
}
