using System;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Validation;

namespace Briretec.Mos.Core.Tags.Validation
{
    public class MonMonCommonDeviceValidator : MonPropertyValidator<MonTag, IMonDeviceBase>
    {
        /// <summary>
        /// A tag may only be bound to a device of its own context; null unbinds the tag.
        /// </summary>
        protected override void ValidateTypedValueCore(MonTag owner, IMonDeviceBase newValue)
        {
            if (newValue != null && !ReferenceEquals(((IMonContextDependent)newValue).Context, owner.Context))
            {
                throw new ArgumentException(Resources.MonTag_CantSetDevice_DeviceNotFound);
            }
        }
    }
}
