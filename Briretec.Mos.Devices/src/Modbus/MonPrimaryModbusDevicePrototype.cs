/*
 * Carries a primary Modbus device's operation mode, retry count and write handling from one device
 * to another: the copying constructor reads them from an existing device, and Fill writes them
 * onto a newly created one after the base fill.
 */
using Briretec.Mos.Core.Devices ;
using Briretec.Mos.Core.ObjectModel ;
using Briretec.Mos.Devices.Common ;

namespace Briretec.Mos.Devices.Modbus
{

    /// <summary>
    /// This class encapsulates a primary Modbus device prototype which is not bound to
    /// any network or device structure.
    /// </summary>
    public abstract class MonPrimaryModbusDevicePrototype<TDevice> : MonModbusDevicePrototype<IMonDeviceGroup, TDevice>, IMonPrimaryModbusDevicePrototype

		where TDevice : IMonPrimaryModbusDevice
    {
        #region Constructors
        /// <summary>
        /// Each value is read once here, so later changes to the original device do not reach the
        /// prototype.
        /// </summary>
        protected MonPrimaryModbusDevicePrototype(
            TDevice original,
            MonPrototypeSettings settings
            ) : base(original,settings)
        {
            OperationMode = original.OperationMode;
            Retries = original.Retries;
            WriteHandling = original.WriteHandling;
        }

        /// <summary>
        /// The three settings keep their type defaults, such as zero retries, until set through the
        /// properties.
        /// </summary>
        protected MonPrimaryModbusDevicePrototype(
            MonTextId originalId,
			IMonObjectPrototype[] childPrototypes,
			MonPrototypeSettings settings
		) : base(originalId, childPrototypes, settings) {}

        #endregion Constructors
        //---------------------
        #region Methods
		
		protected override void Fill(TDevice newObject)
        {
            // Base settings are applied first, then these three are copied without range checks,
            // so a negative Retries reaches the device unchanged.
            base.Fill(newObject);
            newObject.OperationMode = OperationMode;
            newObject.Retries = Retries;
            newObject.WriteHandling = WriteHandling;
        }
		#endregion Methods
        //-----------------
        #region Public Properties

        public MonModbusOperationMode OperationMode
        {
            get => operationMode;
            set => operationMode = value;
        }

        public int Retries
        {
            get => retries;
            set => retries = value;
        }

        public MonWriteHandlingType WriteHandling
        {
            get => writeHandling;
            set => writeHandling = value;
        }
        #endregion Public Properties
        #region Private Fields
        MonModbusOperationMode operationMode;
        int retries;
        MonWriteHandlingType writeHandling;
        #endregion Private Fields
    }
}
