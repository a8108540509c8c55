/*
 * Holds the settings shared by every IEC 60870 control address (ASDU type, option, sub-option and
 * timestamp flag) and moves them between a live address and its prototype. The copy constructor
 * reads them from an existing address, and Fill writes them onto a newly created one, so a round
 * trip keeps all four. EqualsCore and GetHashCodeCore both include the same four values on top of
 * the base ones. Control addresses made from these prototypes advertise synchronous reads and
 * writes only.
 */
using Briretec.Common.Utils;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Devices.IEC60870.Validation;
using System;

namespace Briretec.Mos.Devices.IEC60870.Addresses.Control
{
    public abstract class MonControlAddressPrototype<TDataAddress> : MonIOADataAddressPrototype<TDataAddress>, IMonControlDataAddressPrototype
        where TDataAddress : IMonControlDataAddress
    {
        #region Constructors
        /// <summary>
        /// Starts with no child prototypes. The other three settings keep their defaults until
        /// assigned.
        /// </summary>
        protected MonControlAddressPrototype(MonPrototypeSettings settings, MonControlASDUType asdu, MonDataType dataType)
            : base(Array.Empty<IMonObjectPrototype>(), settings, dataType)
        {
            ASDUType = asdu;
        }
        /// <summary>
        /// Reads the four control settings from the live address. Fill performs the reverse step.
        /// </summary>
        protected MonControlAddressPrototype(TDataAddress original, MonPrototypeSettings settings) : base(original, settings)
        {
            ASDUType = original.ASDUType;
            UseTimestamp = original.UseTimestamp;
            Option = original.Option;
            SubOption = original.SubOption;
        }
        /// <summary>
        /// Used by the JSON constructors of the derived prototypes. The four settings are not set
        /// here; Json.NET assigns them afterwards through their public setters.
        /// </summary>
        protected MonControlAddressPrototype(IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings, MonDataType dataType)
            : base(childPrototypes, settings, dataType)
        {
        }
        #endregion

        #region Protected Members
        protected override void Fill(TDataAddress newObject)
        {
            // The base members are filled first, and the control settings are then written on top
            // of them.
            base.Fill(newObject);

            newObject.ASDUType = ASDUType;
            newObject.UseTimestamp = UseTimestamp;
            newObject.Option = Option;
            newObject.SubOption = SubOption;
        }
        #endregion

        #region Public Properties
        public MonControlASDUType ASDUType { get; set; }

        /// <summary>
        /// The validation attribute checks Option, presumably against the chosen ASDUType.
        /// </summary>
        [MonControlASDUPropertyValidation]
        public MonControlASDUOption Option { get; set; }
        [MonControlASDUSubPropertyValidation]
        public MonControlASDUSubOption SubOption { get; set; }
        public bool UseTimestamp { get; set; }
        #endregion

        #region IMonObject Members
        public override string ToString()
        {
            return MonIEC60870DataAddressUtils.GetDisplayText(this);
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Adds exactly the values that EqualsCore compares, so equal prototypes hash alike. Any
        /// new compared property has to be added in both places.
        /// </summary>
        protected override void GetHashCodeCore(System.Collections.Generic.IList<object> objects)
        {
            base.GetHashCodeCore(objects);
            objects.Add(ASDUType);
            objects.Add(Option);
            objects.Add(SubOption);
            objects.Add(UseTimestamp);
        }
        protected override void EqualsCore(IMonDataAddressPrototype prot, MonImmutableFalse trigger)
        {
            base.EqualsCore(prot, trigger);
            // Any prototype that does not implement the control interface fails here, before the
            // individual settings are compared.
            trigger.TurnOffIf(() => !(prot is IMonControlDataAddressPrototype));

            // All four settings must match; one difference, for example UseTimestamp true against
            // false, turns the trigger off.
            if (prot is IMonControlDataAddressPrototype address)
            {
                trigger.TurnOffIf(() => !(ASDUType == address.ASDUType));
                trigger.TurnOffIf(() => !(Option == address.Option));
                trigger.TurnOffIf(() => !(SubOption == address.SubOption));
                trigger.TurnOffIf(() => !(UseTimestamp == address.UseTimestamp));
            }
            else trigger.TurnOff();
        }
        #endregion

        #region Public Properties/Methods
        /// <summary>
        /// Only synchronous access is advertised, for both reading and writing.
        /// </summary>
        public override MonAddressReadModes SupportedReadModes => MonAddressReadModes.Synchronous;
        public override MonAddressWriteModes SupportedWriteModes => MonAddressWriteModes.Synchronous;
        #endregion
    }
}
