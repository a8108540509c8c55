/*
 * Abstract base for prototypes of event devices, tying the device prototype base to
 * IMonEventDevicePrototype and allowing only owners that are tracking and context dependent.
 */
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.References;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Runtime;

namespace Briretec.Mos.Core.Devices
{
    public abstract class MonEventDevicePrototype<TOwner, TObject> :
        MonDevicePrototype<TOwner, TObject>,
        IMonEventDevicePrototype
        where TOwner : IMonTrackingObject, IMonContextDependent
        where TObject : IMonEventDevice
    {
        #region ctor

        protected MonEventDevicePrototype(
            [NotNull] TObject original,
            MonPrototypeSettings settings
        )
            : base(original, settings)
        {
        }

        /// <summary>
        /// Takes settings before child prototypes, unlike the base, and reorders them when passing
        /// them on, so callers must follow this order.
        /// </summary>
        protected MonEventDevicePrototype(
            MonTextId originalId,
            MonPrototypeSettings settings,
            IMonObjectPrototype[]? childPrototypes
        )
            : base(originalId, childPrototypes, settings)
        {
        }

        #endregion

    }
}
