/*
 * Holds the Priority of a sub-device prototype. The first constructor reads Priority from an
 * existing sub-device. Fill writes it back onto the new object after the base class fills the
 * rest. The second constructor, which builds from an identifier and child prototypes, leaves
 * Priority at 0 until something sets it.
 */
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Devices.IEC60870.Validation.Attributes;

namespace Briretec.Mos.Devices.IEC60870
{
    /// \~russian <summary>
    /// Прототип подчиненного устройства протокола <see cref="MonProtocolType.IEC60870"/>.
    /// </summary>
    /// \~russian <typeparam name="TPrimary">
    /// Тип первичного устройства.
    /// </typeparam>
    /// \~russian <typeparam name="TSubDevice">
    /// Тип подчиненного устройства.
    /// </typeparam>
    public abstract class MonIEC60870SubDevicePrototype<TPrimary, TSubDevice> : MonIEC60870DevicePrototype<TPrimary, TSubDevice>,
        IMonIEC60870SubDevicePrototype
        where TPrimary : IMonIEC60870PrimaryDevice
        where TSubDevice : IMonIEC60870SubDevice
    {
        #region constructors

        protected MonIEC60870SubDevicePrototype(TSubDevice original, MonPrototypeSettings settings)
            : base(original, settings)
        {
            Priority = original.Priority;
        }

        protected MonIEC60870SubDevicePrototype(MonTextId originalId, IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings)
            : base(originalId, childPrototypes, settings)
        {
        }

        #endregion

        #region overrides

        protected override void Fill(TSubDevice newObject)
        {
            base.Fill(newObject);

            // This runs after base.Fill, so the prototype's Priority is what the new object ends
            // up with, even if the base step set one.
            newObject.Priority = Priority;
        }

        #endregion

        #region properties

        private int priority;
        public int Priority
        {
            get { return priority; }
            // The setter carries the MonSubDevicePrototypeSetter attribute. The getter and setter
            // themselves only read and write the backing field.
            [MonSubDevicePrototypeSetter] set { priority = value; }
        }

        #endregion
    }
}
