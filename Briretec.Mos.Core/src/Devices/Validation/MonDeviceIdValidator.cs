/*
 * Checks a device's new id against the groups of its device manager via
 * MonDeviceManager.ThrowIfGroupWithSameIdExists, but only when the parent is a MonDeviceManager;
 * devices under any other parent pass. The attribute creates this validator with its field name.
 */
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.References;
using Briretec.Mos.Core.Validation;

namespace Briretec.Mos.Core.Devices.Validation
{
    public class MonDeviceIdValidator : MonPropertyValidator<IMonDeviceBase, MonTextId>
    {
        protected override void ValidateTypedValueCore(IMonDeviceBase owner, MonTextId newValue)
        {
            if ( owner.GetParent() is MonDeviceManager dm )
            {
                // The cast throws InvalidCastException if the manager does not implement the group
                // node interface.
                var k = ((IMonHierarchicalNodeInternal<MonTextId, IMonDeviceGroup>) dm).Collection;
                MonDeviceManager.ThrowIfGroupWithSameIdExists(newValue, k);
            }
        }
    }

    public class MonDeviceIdValidationAttribute : MonPropertyValidationAttribute
    {
        public MonDeviceIdValidationAttribute()
            : base(typeof(MonDeviceIdValidator))
        {
        }

        public override MonPropertyValidatorBase CreateValidatorInstance()
        {
            return new MonDeviceIdValidator { FieldName = FieldName };
        }
    }
}
