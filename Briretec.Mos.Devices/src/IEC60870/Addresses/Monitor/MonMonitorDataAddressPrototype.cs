/*
 * Shared base for monitor-direction IEC 60870 address prototypes. It keeps an ASDU type, an option
 * and a read mode on top of the generic address identity. A prototype is built either from
 * explicit values or by copying an existing address. It is compared and hashed on those three
 * fields in addition to the base fields. When a concrete subclass creates an address, Fill copies
 * the read mode and ASDU type onto it.
 */
#region

using System.Collections.Generic;
using Briretec.Common.Utils;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Devices.IEC60870.Validation;

#endregion

namespace Briretec.Mos.Devices.IEC60870.Addresses.Monitor
{
    public abstract class MonMonitorDataAddressPrototype<TDataAddress>:
        MonIOADataAddressPrototype<TDataAddress>, IMonMonitorDataAddressPrototype
        where TDataAddress : IMonMonitorDataAddress
    {
        /// <summary>
        /// Copying an existing address keeps its option, ASDU type and read mode, so the prototype
        /// describes the same address again.
        /// </summary>
        protected MonMonitorDataAddressPrototype(TDataAddress original, MonPrototypeSettings settings):
        base(original, settings)
        {
            Option = original.Option;
            ASDUType = original.ASDUType;
            ReadMode = original.ReadMode;
             }

        /// <summary>
        /// ReadMode is not set here and stays at its enum default until it is assigned through the
        /// property.
        /// </summary>
        protected MonMonitorDataAddressPrototype(IMonObjectPrototype[] childPrototypes,
            MonPrototypeSettings settings, MonDataType dataType, MonMonitorASDUType asduType, MonMonitorASDUOption name):
        base(childPrototypes, settings, dataType)
        {
            ASDUType = asduType;
            Option = name;
        }

        protected override void GetHashCodeCore(IList<object> objects)
        {
            // Hashes exactly the fields that EqualsCore compares, so prototypes that compare equal
            // also hash equal.
            base.GetHashCodeCore(objects);
            objects.Add(ASDUType);
            objects.Add(Option);
            objects.Add(ReadMode);
        }

        protected override void EqualsCore(IMonDataAddressPrototype prot, MonImmutableFalse trigger)
        {
            base.EqualsCore(prot, trigger);

            // Each differing field turns the trigger off. A prototype outside the monitor family
            // is unequal whatever the base comparison found.
            if (prot is IMonMonitorDataAddressPrototype address)
            {
                trigger.TurnOffIf(() => ASDUType != address.ASDUType);
                trigger.TurnOffIf(() => Option != address.Option);
                trigger.TurnOffIf(() => ReadMode != address.ReadMode);
            }
            else
                trigger.TurnOff();
        }

        public override string ToString()
        {
            return MonIEC60870DataAddressUtils.GetDisplayText(this);
        }

        protected override void Fill(TDataAddress newObject)
        {
            // After the base fill, the read mode and ASDU type are written onto the new address.
            // Option is not copied here.
            base.Fill(newObject);
            newObject.ReadMode = ReadMode;
            newObject.ASDUType = ASDUType;
        }

        public MonMonitorASDUType ASDUType { get; set; }
        public MonMonitorASDUOption Option { get; }
        [MonASDUReadModeValidation]
        public MonIEC60870ReadMode ReadMode { get; set; }

        /// <summary>
        /// These addresses can only be read (OnlyOnRest or Polled) and allow no write mode.
        /// </summary>
        public override MonAddressReadModes SupportedReadModes => MonAddressReadModes.OnlyOnRest | MonAddressReadModes.Polled;

        public override MonAddressWriteModes SupportedWriteModes => MonAddressWriteModes.None;
    }
}
