/*
 * Holds an editable copy of a value-monitor address's spontaneous-transmission flag on top of the
 * base monitor prototype. It copies the flag from the original when built from one, compares it in
 * equality checks, and writes it onto each new address it fills.
 */
using Briretec.Common.Utils;
using Briretec.Mos.Core.DataAddress;
using PostSharp.Extensibility;

namespace Briretec.Mos.Devices.IEC60870.Addresses.Monitor
{
    public abstract class MonValueMonitorAddressPrototype<TDataAddress> : MonMonitorDataAddressPrototype<TDataAddress>, IMonValueDataAddressPrototype
        where TDataAddress : IMonValueDataAddress
    {
        private bool mSpontTransmission;

        protected MonValueMonitorAddressPrototype(TDataAddress original, Core.ObjectModel.MonPrototypeSettings settings) : base(original, settings)
        {
            SpontTransmission = original.SpontTransmission;
        }
        /// <summary>
        /// Prototypes built from child prototypes leave the flag at false and fix the ASDU option
        /// to Value.
        /// </summary>
        protected MonValueMonitorAddressPrototype(Core.ObjectModel.IMonObjectPrototype[] childPrototypes, Core.ObjectModel.MonPrototypeSettings settings, Core.DataTypes.MonDataType dataType, MonMonitorASDUType asduType) : base(childPrototypes, settings, dataType, asduType, MonMonitorASDUOption.Value)
        {
        }
        //Сравнение с другим объектом
        protected override void EqualsCore(IMonDataAddressPrototype prot, MonImmutableFalse trigger)
        {
            base.EqualsCore(prot, trigger);
            // A prototype that is not a value prototype always compares unequal, even if the base
            // checks passed.
            if (prot is IMonValueDataAddressPrototype addr)
            {
                trigger.TurnOffIf(() => SpontTransmission != addr.SpontTransmission);
                return;
            }
            trigger.TurnOff();
        }
        protected override void Fill(TDataAddress newObject)
        {
            base.Fill(newObject);
            // The base fill runs first, then the flag is set on the new address.
            newObject.SpontTransmission = SpontTransmission;

        }
        public bool SpontTransmission { get => mSpontTransmission; set => mSpontTransmission = value; }

    }
}
