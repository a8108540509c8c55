/*
 * Prototype of a data address that covers a contiguous block of units starting at StartAddress,
 * sized by its data type and NumberOfElements. EndAddress is cached and recomputed by
 * UpdateEndAddress whenever StartAddress, NumberOfElements or DataType is set, since it depends on
 * all three through SizeInUnits. StartAddress and NumberOfElements also take part in equality,
 * hashing and Fill, on top of what the base prototype handles.
 */
using Briretec.Common.Utils;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Core.Validation;
using System.Collections.Generic;

namespace Briretec.Mos.Core.DataAddress
{
    public abstract class MonByteBlockDataAddressPrototype<TAddress> : MonDataAddressPrototype<TAddress>,
        IMonByteBlockDataAddressPrototype where TAddress : IMonByteBlockDataAddress
    {
        /// <summary>
        /// The base constructor sets DataType through the virtual override, which already computes
        /// an end address; the two assignments below recompute it with the copied values.
        /// </summary>
        protected MonByteBlockDataAddressPrototype(TAddress original, MonPrototypeSettings settings)
            : base(original, settings)
        {
            StartAddress = original.StartAddress;
            NumberOfElements = original.NumberOfElements;
        }

        /// <summary>
        /// StartAddress stays 0 and NumberOfElements stays 1 here, so the end address comes only
        /// from the data type.
        /// </summary>
        protected MonByteBlockDataAddressPrototype(IMonObjectPrototype[] childPrototypes,
            MonPrototypeSettings settings, MonDataType dataType)
            : base(childPrototypes, settings, dataType)
        {
        }

        protected override void Fill(TAddress newObject)
        {
            base.Fill(newObject);
            newObject.StartAddress = StartAddress;
            newObject.NumberOfElements = NumberOfElements;
        }

        protected void UpdateEndAddress()
        {
            _endAddress = MonEncodingUtils.CalculateEndAddress(StartAddress, SizeInUnits);
        }

        protected override void GetHashCodeCore(IList<object> objects)
        {
            base.GetHashCodeCore(objects);
            objects.Add(StartAddress);
            objects.Add(NumberOfElements);
        }

        protected override void EqualsCore(IMonDataAddressPrototype prot, MonImmutableFalse trigger)
        {
            base.EqualsCore(prot, trigger);

            // A prototype that is not a byte block never equals this one.
            if (!(prot is IMonByteBlockDataAddressPrototype block))
            {
                trigger.TurnOff();
                return;
            }

            trigger.TurnOffIf(() => StartAddress != block.StartAddress);
            trigger.TurnOffIf(() => NumberOfElements != block.NumberOfElements);
        }

        #region START ADDRESS

        uint _startAddress;

        public virtual uint StartAddress
        {
            get { return _startAddress; }
            set
            {
                _startAddress = value;
                UpdateEndAddress();
                OnPropertyChanged();
            }
        }

        #endregion START ADDRESS

        #region NUMBER OF ELEMENTS

        /// <summary>
        /// Defaults to 1. The field initializer runs before the base constructor, so the DataType
        /// setter called from there already sees one element.
        /// </summary>
        uint _numberOfElements = 1;
        [MonIntGreaterThanValidation(FieldName = "Number of elements", Second = 1, Strict = false)]
        public virtual uint NumberOfElements
        {
            get { return _numberOfElements; }
            set
            {
                _numberOfElements = value; UpdateEndAddress();
            }
        }

        #endregion NUMBER OF ELEMENTS

        #region DATA TYPE

        public override MonDataType DataType
        {
            get => base.DataType; 
            set
            {
                base.DataType = value; UpdateEndAddress(); OnPropertyChanged();
            }
        }
        #endregion DATA TYPE

        /// <summary>
        /// Unit size in bytes, used to turn SizeInBytes into SizeInUnits; each derived address kind
        /// supplies it.
        /// </summary>
        protected abstract ushort BytesPerUnit { get; }

        public bool IsOneUnit => SizeInUnits == 1;

        public uint SizeInBytes => MonEncodingUtils.CalculateSizeInBytes(DataType, NumberOfElements);

        public uint SizeInUnits => MonEncodingUtils.CalculateSizeInUnits(SizeInBytes, BytesPerUnit);

        uint _endAddress;

        public uint EndAddress => _endAddress;
    }
}
