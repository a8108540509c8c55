/*
 * Declares the Float IEC 60870 control address. Its data type is fixed to MonDataType.Float, and
 * GetKnownPrototype turns a live address into a MonFloatControlAddressPrototype carrying the given
 * settings.
 */
using Briretec.Mos.Core;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Tags;


// ReSharper disable RedundantAssignment

namespace Briretec.Mos.Devices.IEC60870.Addresses.Control
{
    public sealed class MonFloatControlAddress : MonControlAddress<MonFloatControlAddressPrototype>
    {
        public override MonFloatControlAddressPrototype GetKnownPrototype(MonPrototypeSettings settings)
        {
            return new MonFloatControlAddressPrototype(this, settings);
        }

        /// <summary>
        /// Callers cannot choose the data type; it is always MonDataType.Float.
        /// </summary>
        internal MonFloatControlAddress(IMonContext context, MonInstanceOptions options) : base(context, MonDataType.Float, options) { }
        private MonFloatControlAddress(MonObjectStamp stamp, MonDataType dataType)
            : base(stamp, dataType) { }
    }
}
