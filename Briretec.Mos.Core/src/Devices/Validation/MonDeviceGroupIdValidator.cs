/*
 * Checks a device group's new id, but only when the group's parent is another device group. In
 * that case the id is checked via MonDeviceGroup.ThrowIfDeviceWithSameIdExists against the
 * parent's primary-device collection; any other parent lets it pass. The attribute creates the
 * validator with its field name.
 */
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.References;
using Briretec.Mos.Core.Validation;

namespace Briretec.Mos.Core.Devices.Validation
{
    public class MonDeviceGroupIdValidator : MonPropertyValidator<IMonDeviceGroup, MonTextId>
    {
        protected override void ValidateTypedValueCore(IMonDeviceGroup owner, MonTextId newValue)
        {
            // A group whose parent is not a device group, such as one directly under the device
            // manager, is not checked here.
            if ( owner.GetParent() is IMonDeviceGroup dg )
            {
                var c = ((IMonHierarchicalNodeInternal<MonTextId, IMonPrimaryDevice>) dg).Collection;
                MonDeviceGroup.ThrowIfDeviceWithSameIdExists(newValue, c);
            }
        }
    }

    public class MonDeviceGroupIdValidationAttribute : MonPropertyValidationAttribute
    {
        public MonDeviceGroupIdValidationAttribute()
            : base(typeof(MonDeviceGroupIdValidator))
        {
        }

        public override MonPropertyValidatorBase CreateValidatorInstance()
        {
            return new MonDeviceGroupIdValidator { FieldName = FieldName };
        }
    }
}
