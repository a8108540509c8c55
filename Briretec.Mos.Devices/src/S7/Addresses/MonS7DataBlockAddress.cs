/*
 * Holds an S7 data-block address: a DB number on top of what MonS7DataAddress keeps. Its prototype
 * creates it and then sets DbNumber, and GetKnownPrototype turns it back into such a prototype.
 * CompareTo orders block addresses by DB number before anything else.
 */
using Briretec.Mos.Core.DataTypes;
using System.ComponentModel;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Devices.Properties;

namespace Briretec.Mos.Devices.S7.Addresses
{
    public class MonS7DataBlockAddress : MonS7DataAddress, IMonS7DataBlockAddress
    {
        /// <summary>
        /// Creates the address in the given context; the prototype then sets the values it carries.
        /// </summary>
        internal MonS7DataBlockAddress(IMonContext context, MonInstanceOptions options)
            : base(context, options)
        {
        }

        /// <summary>
        /// Restores the address from its stored stamp and data type.
        /// </summary>
        private MonS7DataBlockAddress(MonObjectStamp stamp, MonDataType dataType)
            : base(stamp, dataType)
        {
        }

        public override bool IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Starts at 1. The attributes attach the validation rule, the display name and the
        /// UpdateTag permission to this property.
        /// </summary>
        [MonIntGreaterThanValidation(FieldName = "DB Number", Second = 1)]
        [DisplayName("DB Number")]
        [MonCallerAccess, MonPermission(MonTagPermissions.UpdateTag)]
        public ushort DbNumber
        {
            get { return _dbNumber; }
            set { _dbNumber = value; }
        }

        public override MonS7DataAddressPrototype GetKnownPrototype(MonPrototypeSettings settings)
        {
            return new MonS7DataBlockAddressPrototype(this, settings);
        }

        /// <summary>
        /// Comparing DB2 with DB10 returns a negative value whatever the start addresses are. Equal
        /// DB numbers, or another address kind, fall through to the base comparison.
        /// </summary>
        public override int CompareTo(IMonDataAddressBase other)
        {
            if (other is MonS7DataBlockAddress dataBlockAddress)
            {
                var dbResult = DbNumber.CompareTo(dataBlockAddress.DbNumber);

                if (dbResult != 0)
                {
                    return dbResult;
                }
            }

            return base.CompareTo(other);
        }

        /// <summary>
        /// The default of 1 matches the prototype's default, so a fresh address and a fresh
        /// prototype agree.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[] { "DbNumber" })]
        private ushort _dbNumber = 1;
    }
}
