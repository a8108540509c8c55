using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Validation;

namespace Briretec.Mos.Core.Tags.Validation
{
    public class MonTagIdValidator : MonPropertyValidator<MonTag, MonTextId>
    {
        /// <summary>
        /// Rejects a new tag id that matches a group under the same parent; a tag without a parent
        /// is not checked.
        /// </summary>
        protected override void ValidateTypedValueCore(MonTag owner, MonTextId newValue)
        {
            if (owner.Parent != null)
            {
                var groups = ((IMonHierarchicalNodeInternal<MonTextId, IMonTagGroup>)owner.Parent).Collection;
                MonTag.ThrowIfGroupWithSameIdExists(newValue, groups);
            }
        }
    }
}
