/*
 * Typed base for validators. It seals the object-based hooks, rejects a null owner, and casts the
 * owner and value to TOwner and TValue before calling the typed hooks. Subclasses implement
 * ValidateTypedValueCore and may override the typed CorrectValueCore, which throws
 * NotSupportedException by default.
 */
using System;
using System.Collections.Immutable;
using System.Diagnostics.Contracts;
using Briretec.Mos.Core.Annotations;

namespace Briretec.Mos.Core.Validation
{
    public abstract class MonPropertyValidator<TOwner, TValue> : MonPropertyValidatorBase
    {
        #region Окружение
        /***********************************************/

        protected abstract void ValidateTypedValueCore(TOwner owner, TValue newValue);
        protected sealed override void ValidateValueCore(object owner, object newValue)
        {
            if (null == owner)
            {
                throw new ArgumentNullException(nameof(owner));
            }

            // An owner or value of the wrong type throws InvalidCastException here. A null value
            // casts to null when TValue is a reference type, but throws when TValue is a value
            // type such as uint.
            ValidateTypedValueCore((TOwner) owner, (TValue) newValue);
        }

        protected sealed override object CorrectValueCore(object owner, object newValue)
        {
            if (null == owner)
            {
                throw new ArgumentNullException(nameof(owner));
            }

            return CorrectValueCore((TOwner) owner, (TValue) newValue);
        }

        protected virtual TValue CorrectValueCore(TOwner owner, TValue newValue)
        {
            throw new NotSupportedException();
        }

        /***********************************************/
        #endregion
    }
}
