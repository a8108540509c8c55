/*
 * Describes a PLC data address in the S7 family as a block of bytes. Its start address, element
 * count, data type and bit index pass straight through to the base or to a backing field, but each
 * carries permission and validation attributes that apply on update. Display text is built by
 * MonS7Utils. CompareTo sorts S7 addresses by area alias first, then by the base comparison, then
 * by bit index for Boolean addresses. Non-S7 addresses are compared by the base alone.
 */
using System;
using System.Linq;
using System.ComponentModel;
using Briretec.Common;

using Briretec.Mos.Core;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.References;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Validation;

using Briretec.Mos.Devices.S7.Validation;

namespace Briretec.Mos.Devices.S7.Addresses
{
    public abstract class MonS7DataAddress : MonByteBlockDataAddress<MonS7DataAddressPrototype>, IMonS7DataAddress
    {
        #region Fields and Constants
        #region Constants

        public const string NUMBER_OF_ELEMENTS_PROPERTY_NAME = "Number of elements";

        public const ushort MAX_ADDRESS = 65535;

        /// <summary>
        /// The minimum PDU size equals the smallest maximum, 240 (0xF0). The larger limits are 480
        /// (0x1E0) and 960 (0x3C0).
        /// </summary>
        public const ushort MIN_PDU_SIZE = 0xF0;
        public const ushort MAX_PDU_SIZE_240 = 0xF0;
        public const ushort MAX_PDU_SIZE_480 = 0x1E0;
        public const ushort MAX_PDU_SIZE_960 = 0x3C0;

        public const ushort BRIRETEC_PDU_SIZE_FOR_ARRAY_ELEMENETS = 200;
        public const ushort SIEMENS_PDU_HEADER_LENGHT = 18;
        #endregion Constants

        #endregion Fields and Constants

        #region Constructors
        /// <summary>
        /// New instances start with the Int data type. The DataType setter can change it later.
        /// </summary>
        protected MonS7DataAddress(IMonContext context, MonInstanceOptions options)
            : base(context, MonDataType.Int, options)
        {
        }

        protected MonS7DataAddress(MonObjectStamp stamp, MonDataType dataType)
            : base(stamp, dataType)
        {
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Bit index will apply if this address is mapped to boolean variable
        /// since access of boolean data will be bit indexed from the parent struct byte 
        /// </summary>
        /// <value>
        /// Index of the bit (to read boolean values from the data read e.g byte/s read)
        /// </value>
        [MonCallerAccess]
        [MonPermission(MonTagPermissions.UpdateTag)]
        [MonIntLessThanValidation(Second = 7, Strict = false, FieldName = "Bit index")]
        [DisplayName("Bit index")]
        public uint BitIndex
        {
            get { return _bitIndex; }
            set { _bitIndex = value; }
        }

        /// <summary>
        /// The aspect settings name BitIndex as the related property, so the aspect is linked to
        /// the public property that wraps this field.
        /// </summary>
        [Aspects.Internal.BitBoolAspect]
        [MonAspectSettings(RelatedProperties = new[] { nameof(BitIndex) })]
        private uint _bitIndex;

        [MonCallerAccess]
        [MonPermission(MonTagPermissions.UpdateTag)]
        [MonS7StartAddressValidation]
        public override uint StartAddress
        {
            get { return base.StartAddress; }
            set { base.StartAddress = value; }
        }
        
        [MonS7NumberOfElementsValidation]
        [MonCallerAccess]
        [MonPermission(MonTagPermissions.UpdateTag)]
        public override uint NumberOfElements
        {
            get { return base.NumberOfElements; }
            set { base.NumberOfElements = value; }
        }

        /// <summary>
        /// Gets or sets the data type that corresponds to the value in the PLC program.
        /// </summary>
        /// <value>
        /// The data type.
        /// </value>
        [MonCallerAccess]
        [MonPermission(MonTagPermissions.UpdateTag)]
        [MonS7DataTypeValidation]
        public override MonDataType DataType
        {
            get { return base.DataType; }
            set { base.DataType = value; }
        }
        
        public override string DisplayText
        {
            get
            {
                return MonS7Utils.GetDisplayText(this);
            }
        }

        /// <summary>
        /// Every S7 address reports Address sort order, whatever its area or type.
        /// </summary>
        public override MonDataAddressSortOrder SortOrder
        {
            get { return MonDataAddressSortOrder.Address; }
        }
        public override bool SupportedHistoryRead
        {
            get
            {
                return false;
            }
        }
        #endregion Properties

        #region Methods
        protected override void ChildItemsChangedCoreHandler(object sender, IMonCollectionChangedArgs<IMonTrackingObject> args)
        {
            // Changes to child items are not handled here. Any such notification raises
            // NotSupportedException.
            throw new NotSupportedException();
        }

        public override int CompareTo(IMonDataAddressBase other)
        {
            // If the other address is not an S7 address, area and bit index are skipped and only
            // the base ordering applies.
            if (!(other is IMonS7DataAddress)) return base.CompareTo(other);

            {
                // Addresses in different areas are ordered by alias alone. Their start addresses
                // are not compared.
                var areaCompare = MonS7Utils.GetS7PrototypeAddressAreaAlias(this).CompareTo(MonS7Utils.GetS7PrototypeAddressAreaAlias((other as IMonS7DataAddress)));
                if (areaCompare != 0)
                    return areaCompare;
            }

            {
                var addressCompare = base.CompareTo(other);

                if (addressCompare != 0)
                    return addressCompare;

                // Only this instance's type is checked. For example, two Boolean addresses in the
                // same area that tie on the base comparison, with bit 3 and bit 5, give a negative
                // result, so bit 3 sorts first.
                if (DataType == MonDataType.Boolean)
                    return BitIndex.CompareTo((other as IMonS7DataAddress).BitIndex);
            }

            // This is reached only when the area and base comparisons both returned zero and this
            // address is not Boolean, so the base result decides.
            return base.CompareTo(other);
        }
        #endregion Methods
    }
}
