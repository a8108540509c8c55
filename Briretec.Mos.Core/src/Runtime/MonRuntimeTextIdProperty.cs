/*
 * Exposes the MonTextId identifier of a unique object's creator as a writable string property
 * named "ID": reads yield the identifier's Text, and writes wrap the string in a new MonTextId and
 * assign it to the creator's ID, which requires a commit.
 */
using System;
using Briretec.Common.Utils;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Core.Runtime
{
    public sealed class MonRuntimeTextIdProperty : MonRuntimeDesignProperty
    {
        public static readonly string Empty = string.Empty;


        private readonly IMonRuntimeObject _uniqueObject;


        public MonRuntimeTextIdProperty(IMonRuntimeObject uniqueObject) : base(uniqueObject)
        {
            // The creator must implement IMonUniqueObject<MonTextId> because SetValueCore casts to
            // it; any other creator is rejected with ArgumentException.
            if (!(uniqueObject.GetCreator() is IMonUniqueObject<MonTextId>))
            {
                throw new ArgumentException(nameof(uniqueObject));
            }

            _uniqueObject = uniqueObject;
        }


        protected override object ConvertTo(object sourceValue)
        {
            return ((MonTextId)sourceValue).Text;
        }

        protected override object ConvertBack(object actualValue)
        {
            // A null value is passed on as a null string, leaving the MonTextId constructor to
            // decide how null is handled.
            return new MonTextId(actualValue?.ToString());
        }

        protected override MonRuntimeValueStatus SetValueCore(object value)
        {
            ((IMonUniqueObject<MonTextId>)_uniqueObject.GetCreator()).ID = (MonTextId)value;
            return MonValueStatus.Good;
        }

        public override string Name => "ID";

        public override bool IsReadOnly => false;

        public override Type ObjectType => typeof(string);

        public override bool CommitIsRequired => true;
    }
}
