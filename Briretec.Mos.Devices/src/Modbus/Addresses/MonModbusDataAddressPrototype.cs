/*
 * Defines an abstract Modbus address prototype on top of the byte-block prototype, adding an
 * end-of-block flag. The flag is taken from an existing address when one is copied and is written
 * into each address the prototype fills. The start address, data type and element count overrides
 * only attach validation attributes. Equality and hashing also take the concrete runtime type into
 * account.
 */
using System.Collections.Generic;
using Briretec.Common.Utils;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Devices.Common;
using Briretec.Mos.Devices.Modbus.Validation;

namespace Briretec.Mos.Devices.Modbus.Addresses
{
    public abstract class MonModbusDataAddressPrototype :
        MonByteBlockDataAddressPrototype<MonModbusDataAddress>, IMonModbusDataAddressPrototype, IMonCommonEobAddress
    {
        protected MonModbusDataAddressPrototype([NotNull] MonModbusDataAddress original,
            MonPrototypeSettings settings) :
            base(original, settings)
        {
            EndOfBlock = original.EndOfBlock;
        }

        protected MonModbusDataAddressPrototype(IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings,
            MonDataType dataType) :
            base(childPrototypes, settings, dataType)
        {
        }

        protected override void Fill(MonModbusDataAddress newObject)
        {
            // The base class fills the shared fields first; the flag is then set so new addresses
            // carry the prototype's value rather than the default false.
            base.Fill(newObject);
            newObject.EndOfBlock = EndOfBlock;
        }

        public override MonAddressReadModes SupportedReadModes => 
            MonAddressReadModes.Cyclic | MonAddressReadModes.OnDemand;

        /// <summary>
        /// The bitwise complement sets every write-mode flag except NotWritable.
        /// </summary>
        public override MonAddressWriteModes SupportedWriteModes => ~MonAddressWriteModes.NotWritable;

        /// <summary>
        /// Reads and writes go straight to the base; the override exists to carry the validation
        /// attribute.
        /// </summary>
        [MonModbusStartAddressValidation]
        public override uint StartAddress
        {
            get => base.StartAddress;
            set => base.StartAddress = value;
        }

        [MonModbusDataTypeValidation]
        public override MonDataType DataType
        {
            get => base.DataType;
            set => base.DataType = value;
        }

        [MonModbusNumberOfElementsValidation]
        public override uint NumberOfElements
        {
            get => base.NumberOfElements;
            set => base.NumberOfElements = value;
        }

        public bool EndOfBlock { get; set; }

        protected override void GetHashCodeCore(IList<object> objects)
        {
            base.GetHashCodeCore(objects);
            // The runtime type is added so that the hash matches EqualsCore.
            objects.Add(GetType());
        }

        protected override void EqualsCore(IMonDataAddressPrototype prot, MonImmutableFalse trigger)
        {
            base.EqualsCore(prot, trigger);
            var type = GetType();
            // Prototypes of different subclasses compare unequal even when every base field
            // matches.
            trigger.TurnOffIf(() => type != prot.GetType());
        }
    }
}
