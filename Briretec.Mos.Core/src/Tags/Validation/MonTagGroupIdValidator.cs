using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Validation;

namespace Briretec.Mos.Core.Tags.Validation
{
    public class MonTagGroupIdValidator : MonPropertyValidator<IMonTagGroup, MonTextId>
    {
        /// <summary>
        /// Rejects a new group id that matches a tag held by the parent group; a group with no
        /// group parent is not checked.
        /// </summary>
        protected override void ValidateTypedValueCore(IMonTagGroup owner, MonTextId newValue)
        {
            if (owner.GetParent() is IMonTagGroup parent)
            {
                var tags = ((IMonHierarchicalNodeInternal<MonTextId, MonTag>)parent).Collection;
                MonTagGroup.ThrowIfTagWithSameIdExists(newValue, tags);
            }
        }
    }
}
