/*
 * Holds the six IEC 60870 primary-device communication settings in a prototype and writes them
 * onto a new device. These settings are the CA, COT and IOA field sizes, the ASDU size limit, the
 * originator address and the queue limit. The constructor that takes an original device reads all
 * six from it. Fill calls the base Fill and then assigns the same six values to the new object.
 */
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Devices.IEC60870
{
    public abstract class MonIEC60870PrimaryDevicePrototype<TOwner, TObject> :
        MonIEC60870DevicePrototype<TOwner, TObject>, IMonIEC60870PrimaryDevicePrototype
        where TOwner : IMonSummaryTrackingObject
        where TObject : IMonIEC60870PrimaryDevice
    {
        protected MonIEC60870PrimaryDevicePrototype(TObject original,
            MonPrototypeSettings settings)
            : base(original, settings)
        {
            SizeOfCA = original.SizeOfCA;
            SizeOfCOT = original.SizeOfCOT;
            SizeOfIOA = original.SizeOfIOA;
            MaxASDUSize = original.MaxASDUSize;
            OriginatorAddress = original.OriginatorAddress;
            MaxQueueSize = original.MaxQueueSize;
        }
        /// <summary>
        /// Builds the prototype from an id and child prototypes without an original device. All six
        /// settings keep their default values, zero for the three integers, until they are set
        /// through the properties.
        /// </summary>
        protected MonIEC60870PrimaryDevicePrototype(MonTextId originalId,
            IMonObjectPrototype[] childPrototypes,
            MonPrototypeSettings settings)
            : base(originalId, childPrototypes, settings)
        {
        }

        /// <summary>
        /// The base Fill runs first, then the six settings are copied one by one. A value changed
        /// on the prototype after construction is what the new device receives.
        /// </summary>
        protected override void Fill(TObject newObject)
        {
            base.Fill(newObject);
            newObject.SizeOfCA = SizeOfCA;
            newObject.SizeOfCOT = SizeOfCOT;
            newObject.SizeOfIOA = SizeOfIOA;
            newObject.MaxASDUSize = MaxASDUSize;
            newObject.OriginatorAddress = OriginatorAddress;
            newObject.MaxQueueSize = MaxQueueSize;
        }

        #region Fields
        /// <summary>
        /// Plain backing fields: the properties below store and return values without any range or
        /// consistency check.
        /// </summary>
        MonSizeOfCA _sizeOfCA;
        MonSizeOfCOT _sizeOfCOT;
        MonSizeOfIOA _sizeOfIOA;
        int _maxASDUSize;
        int _originatorAddress;
        int _maxQueueSize;
        #endregion
        public MonSizeOfCA SizeOfCA
        {
            get { return _sizeOfCA; }
            set { _sizeOfCA = value; }
        }

        public MonSizeOfCOT SizeOfCOT
        {
            get { return _sizeOfCOT; }
            set { _sizeOfCOT = value; }
        }

        public MonSizeOfIOA SizeOfIOA
        {
            get { return _sizeOfIOA; }
            set { _sizeOfIOA = value; }
        }

        public int MaxASDUSize
        {
            get { return _maxASDUSize; }
            set { _maxASDUSize = value; }
        }

        public int OriginatorAddress
        {
            get { return _originatorAddress; }
            set { _originatorAddress = value; }
        }

        public int MaxQueueSize
        {
            get { return _maxQueueSize; }
            set { _maxQueueSize = value; }
        }
    }
}
