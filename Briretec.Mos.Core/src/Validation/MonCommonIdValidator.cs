/*
 * Blocks changing an object's id once its metadata is initialized and its current id reports that
 * it cannot be changed. Assigning an id equal to the current one still passes.
 */
using System;
using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Core.Validation
{
    public sealed class MonCommonIdValidator : MonPropertyValidator<IMonTrackingObject, MonIdBase>
    {
        protected override void ValidateTypedValueCore(IMonTrackingObject owner, MonIdBase newValue)
        {
            if (((IMonProvideObjectMetaInfo) owner).MetaInfo.IsInitialized && !owner.GetId().CanBeChanged)
            {
                if (!Equals(owner.GetId(), newValue))
                    throw new ArgumentException("Attempt to modify an immutable id");
            }
        }
    }
}
