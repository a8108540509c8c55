/*
 * Holds the bit index and MSB flag of a numeric Modbus register prototype. It copies them from an
 * existing register on construction and back onto new registers in Fill. They count toward
 * equality and hashing only for the data types that use them.
 */
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Devices.Common;
using Briretec.Mos.Devices.Modbus.Utils;
using System.Collections.Generic;

namespace Briretec.Mos.Devices.Modbus.Addresses
{
    [MonDataContract, MonUserCopyable]
    public abstract class MonNumericRegisterPrototype : MonModbusDataAddressPrototype, IMonNumericRegister
    {
        protected MonNumericRegisterPrototype([NotNull] MonModbusNumericRegister original, MonPrototypeSettings settings)
            : base(original, settings)
        {
            this.BitIndex = original.BitIndex;
            this.IsMsb = original.IsMsb;
        }

        protected MonNumericRegisterPrototype(IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings, MonDataType dataType) 
            : base(childPrototypes, settings, dataType)
        { }
        
        protected override void Fill(MonModbusDataAddress newObject)
        {
            base.Fill(newObject);

            // The cast requires Fill to receive a numeric register; any other address type throws
            // InvalidCastException.
            var dataAddress = (MonModbusNumericRegister)newObject;

            dataAddress.BitIndex = this.BitIndex;
            dataAddress.IsMsb = this.IsMsb;
        }


        /// <summary>
        /// Each unit is one 16-bit Modbus register, which is two bytes.
        /// </summary>
        protected override ushort BytesPerUnit => 2;

        public override string ToString()
        {
            return MonModbusUtils.GetModbusNumericRegitsterDisplayText(this);
        }

        protected override void GetHashCodeCore(IList<object> objects)
        {
            base.GetHashCodeCore(objects);

            // BitIndex counts only for Boolean and IsMsb only for Byte, mirroring EqualsCore, so
            // prototypes it treats as equal also hash alike.
            if (this.DataType == MonDataType.Boolean)
            {
                objects.Add(this.BitIndex);
            }

            if (this.DataType == MonDataType.Byte)
            {
                objects.Add(this.IsMsb);
            }
        }

        protected override void EqualsCore(IMonDataAddressPrototype prot, Briretec.Common.Utils.MonImmutableFalse trigger)
        {
            base.EqualsCore(prot, trigger);

            // A prototype of any other type is never equal, so the trigger is turned off and the
            // field checks are skipped.
            if (!(prot is MonNumericRegisterPrototype tmp))
            {
                trigger.TurnOff();
                return;
            }

            // Two Word prototypes with BitIndex 3 and 5 stay equal here, while two Boolean
            // prototypes with those indexes do not.
            trigger.TurnOffIf(() => this.DataType == MonDataType.Boolean && this.BitIndex != tmp.BitIndex);
            trigger.TurnOffIf(() => this.DataType == MonDataType.Byte && this.IsMsb != tmp.IsMsb);
        }

        [MonBitIndexValidation(MaxBitIndex = MonModbusConstants.HoldingRegisterBitsCount - 1)]
        public uint BitIndex { get; set; }
        public bool IsMsb { get; set; }
    }
}
