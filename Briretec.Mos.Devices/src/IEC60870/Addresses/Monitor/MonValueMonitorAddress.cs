/*
 * Serves as the base for IEC 60870 monitor addresses that carry a value. The option is always
 * Value, and each address has a spontaneous transmission flag, on by default, that takes part in
 * ordering. CompareTo defers to the base ordering and falls back to the flag only when the base
 * reports a tie.
 */
using System;
using System.ComponentModel;

using Briretec.Mos.Core;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataModel.Buffer;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.References;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.Tags.Runtime;
using Briretec.Mos.Core.Transactions;
using Briretec.Common;
using Briretec.Common.Utils;

using Newtonsoft.Json;

namespace Briretec.Mos.Devices.IEC60870.Addresses.Monitor
{
    public abstract class MonValueMonitorAddress<TPrototype>
        : MonMonitorDataAddress<TPrototype>, IMonValueDataAddress
        where TPrototype : IMonValueDataAddressPrototype
    {


        #region Constructors

        protected MonValueMonitorAddress(IMonContext context, MonDataType dataType, MonMonitorASDUType asduType, MonInstanceOptions options)
            : base(context, dataType, asduType, options)
        { }

        protected MonValueMonitorAddress(MonObjectStamp stamp, MonDataType dataType, MonMonitorASDUType typeId) : base(stamp, dataType)
        { }


        #endregion

        public override MonMonitorASDUOption Option => MonMonitorASDUOption.Value;


        public override int CompareTo(IMonDataAddressBase other)
        {
            var res = base.CompareTo(other);
            if (res != 0) return res;

            // This cast throws InvalidCastException if other ties in the base comparison but does
            // not implement IMonCommonValueDataAddress.
            var val = (IMonCommonValueDataAddress)other;

            // Boolean ordering puts false before true, so an address with the flag off sorts
            // first: false.CompareTo(true) is -1.
            return SpontTransmission.CompareTo(val.SpontTransmission);
        }

        public const bool DEFAULT_USE_SPORADIC_TRANSMISSION = true;

        /// <summary>
        /// The aspect settings attribute ties this field to the SpontTransmission property; new
        /// addresses start with the flag set to true.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[] { nameof(SpontTransmission) })]
        private bool _spontTransmission = DEFAULT_USE_SPORADIC_TRANSMISSION;

        /// <summary>
        /// Writing the flag requires the Update Tag permission.
        /// </summary>
        [MonCallerAccess]
        [MonPermission(MonTagPermissions.UpdateTag), DisplayName("Spontaneous transmission")]
        public bool SpontTransmission
        {
            get { return _spontTransmission; } set { _spontTransmission = value; }
        }
    }
}
