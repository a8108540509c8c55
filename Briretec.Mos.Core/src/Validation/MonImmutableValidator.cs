/*
 * Lets a value through only while its owner reports itself uninitialized through
 * IMonProvideObjectMetaInfo; an owner that is null or lacks that interface always fails.
 */
using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Core.Validation
{
    public sealed class MonImmutableValidator : MonPropertyValidator<object, object>
    {
        protected override void ValidateTypedValueCore(object owner, object newValue)
        {
            var metaInfo = owner as IMonProvideObjectMetaInfo;
            if (metaInfo != null && !metaInfo.MetaInfo.IsInitialized)
            {
                return;
            }
            
            //If we reached this line then this is the error
            throw new System.ArgumentException("Can't set a value for an immutable field (" + FieldName + ")");
        }
    }
}
