/*
 * Defines the shared base for IEC 60870 control addresses, adding an ASDU type, an option, a
 * sub-option and a timestamp flag on top of the inherited IOA address. Each of the four values is
 * kept in a private backing property tagged with aspect settings and exposed through a public
 * property carrying caller-access, update-permission and display-name attributes, with validation
 * attributes on all but the timestamp flag. CompareTo orders control addresses field by field so
 * they sort by ASDU type before the inherited address data. Control addresses always report
 * themselves as writable, and their display text is built by a shared IEC 60870 utility.
 */
using System;
using System.ComponentModel;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.DataModel.Buffer;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Devices.IEC60870.Validation;
using Briretec.Mos.Core;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Transactions;

namespace Briretec.Mos.Devices.IEC60870.Addresses.Control
{
    /// <summary>
    /// Base class for control data address
    /// </summary>
    /// <typeparam name="TPrototype">Prototype type of this class.</typeparam>
    public abstract class MonControlAddress<TPrototype> : MonIOADataAddress<TPrototype>, IMonControlDataAddress where TPrototype : IMonControlDataAddressPrototype
    {
        /// <summary>
        /// Display names used by the DisplayName attributes on the public properties below.
        /// </summary>
        public const string ASDUTYPE_DISPLAY_NAME = "ASDU Type";
        public const string USE_TIMESTAMP_DISPLAY_NAME = "Use Timestamp";
        public const string PROPERTY_DISPLAY_NAME = "Property";
        public const string SUBPROPERTY_DISPLAY_NAME = "Sub property";
        /// <summary>
        /// Short names for the option, sub-option and timestamp settings.
        /// </summary>
        public const string OPTION_SHORT_NAME = "opt";
        public const string SUB_OPTION_SHORT_NAME = "sopt";
        public const string USE_TIMESTAMP_SHORT_NAME = "usets";

        /// <summary>
        /// Constructs new control data address
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="dataType">Data type of address.</param>
        /// <param name="options">Instance options.</param>
        protected MonControlAddress(IMonContext context, MonDataType dataType, MonInstanceOptions options) : base(context, dataType, options)
        {
        }

        /// <summary>
        /// Constructs new control data address.
        /// </summary>
        /// <param name="stamp">Stamp of this object.</param>
        /// <param name="dataType">Data type of address.</param>
        protected MonControlAddress(MonObjectStamp stamp, MonDataType dataType) : base(stamp, dataType)
        {
        }

        /// <summary>
        /// Orders addresses by ASDU type, then the inherited comparison, then option, sub-option
        /// and timestamp flag, returning at the first nonzero result.
        /// </summary>
        public override int CompareTo(IMonDataAddressBase other)
        {
            // A null or non-control address fails this cast, so only the inherited comparison
            // applies to it and the control fields are ignored.
            var otherAddress = other as IMonControlDataAddress;
            if (otherAddress == null)
            {
                return base.CompareTo(other);
            }

            // ASDU type is compared before the inherited comparison, so two addresses with
            // different ASDU types order by type whatever the base data says.
            int result = ASDUType.CompareTo(otherAddress.ASDUType);
            if (result != 0)
                return result;

            // With equal ASDU types, the inherited comparison decides next; the control options
            // only break ties it leaves.
            result = base.CompareTo(other);
            if (result != 0)
                return result;

            // Example: same ASDU type and base comparison 0 but different options means the option
            // comparison decides the order.
            result = Option.CompareTo(otherAddress.Option);
            if (result != 0)
                return result;

            result = SubOption.CompareTo(otherAddress.SubOption);
            if (result != 0)
                return result;

            // Last tie-breaker; with bool.CompareTo an address without timestamp (false) sorts
            // before one with timestamp (true), and a 0 here means every compared field matched.
            result = UseTimestamp.CompareTo(otherAddress.UseTimestamp);
            return result;
        }

        #region ASDUTypeId Property

        /// <summary>
        /// The aspect settings name the public ASDUType property as related to this backing
        /// property.
        /// </summary>
        [Briretec.Mos.Core.Aspects.MonAspectSettings(RelatedProperties = new[]{nameof(ASDUType)})]
        private MonControlASDUType _asduType {get;set;}

        /// <summary>
        /// Get and set the IEC 60870 ASDU Type ID
        /// </summary>
        [Briretec.Mos.Core.Transactions.MonCallerAccess]
        [Briretec.Mos.Core.Infrastructure.MonPermission(Mos.Core.Permissions.MonTagPermissions.UpdateTag)]
        [DisplayName(ASDUTYPE_DISPLAY_NAME)]
        [MonControlASDUTypeIdValidation]
        public MonControlASDUType ASDUType
        {
            get { return _asduType; }
            set { _asduType = value; }
        }

        #endregion

        #region IMonDataAddressBase Members

        /// <summary>
        /// Always false, so every control address, whatever its settings, is treated as writable.
        /// </summary>
        public override bool IsReadOnly
        {
            get { return false; }
        }

        #endregion

        #region Option Property

        /// <summary>
        /// Related to the public Option property through the aspect settings.
        /// </summary>
        [Briretec.Mos.Core.Aspects.MonAspectSettings(RelatedProperties = new[] { nameof(Option) })]
        private MonControlASDUOption _option { get; set; }

        /// <summary>
        /// Get and set the IEC 60870 Option
        /// </summary>
        [Briretec.Mos.Core.Transactions.MonCallerAccess]
        [Briretec.Mos.Core.Infrastructure.MonPermission(Mos.Core.Permissions.MonTagPermissions.UpdateTag)]
        [DisplayName(PROPERTY_DISPLAY_NAME)]
        [MonControlASDUPropertyValidation]
        public MonControlASDUOption Option
        {
            get { return _option; }
            set { _option = value; }
        }

        #endregion

        #region SubOption Property

        /// <summary>
        /// Related to the public SubOption property through the aspect settings.
        /// </summary>
        [Briretec.Mos.Core.Aspects.MonAspectSettings(RelatedProperties = new[] { nameof(SubOption) })]
        private MonControlASDUSubOption _subOption { get; set; }

        /// <summary>
        /// Get and set the IEC 60870 Sub-Option
        /// </summary>
        [Briretec.Mos.Core.Transactions.MonCallerAccess]
        [Briretec.Mos.Core.Infrastructure.MonPermission(Mos.Core.Permissions.MonTagPermissions.UpdateTag)]
        [DisplayName(SUBPROPERTY_DISPLAY_NAME)]
        [MonControlASDUSubPropertyValidation]
        public MonControlASDUSubOption SubOption
        {
            get { return _subOption; }
            set { _subOption = value; }
        }

        #endregion

        #region UseTimestamp Property

        /// <summary>
        /// Related to the public UseTimestamp property through the aspect settings.
        /// </summary>
        [Briretec.Mos.Core.Aspects.MonAspectSettings(RelatedProperties = new[] { nameof(UseTimestamp) })]
        private bool _useTimestamp { get; set; }

        /// <summary>
        /// Flag to indicate if Timestamp should be used
        /// </summary>
        [Briretec.Mos.Core.Transactions.MonCallerAccess]
        [Briretec.Mos.Core.Infrastructure.MonPermission(Mos.Core.Permissions.MonTagPermissions.UpdateTag)]
        [DisplayName(USE_TIMESTAMP_DISPLAY_NAME)]
        public bool UseTimestamp
        {
            get { return _useTimestamp; }
            set { _useTimestamp = value; }
        }

        #endregion

        #region DisplayText Property

        /// <summary>
        /// Text is built by the shared utility from this address, so it is recomputed on each read
        /// rather than stored.
        /// </summary>
        public override string DisplayText
        {
            get
            {
                return MonIEC60870DataAddressUtils.GetDisplayText(this);
            }
        }

        #endregion
    }
}
