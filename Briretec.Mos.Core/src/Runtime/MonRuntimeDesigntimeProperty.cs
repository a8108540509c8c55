/*
 * Runtime property that writes through reflection to the matching property on the owner's creator
 * object, and always requires a commit.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Briretec.Mos.Core.Transactions;

namespace Briretec.Mos.Core.Runtime
{
    /// <summary>
    /// Property that reflects to designtime property
    /// </summary>
    public sealed class MonRuntimeDesigntimeProperty : MonRuntimeReflectionProperty
    {
        #region Constructors

        public MonRuntimeDesigntimeProperty(IMonRuntimeObject owner, PropertyInfo targetProperty, IEnumerable<Enum> accessPermissions = null, Func<object, object> convertTo = null, Func<object, object> convertBack = null)
            : base(owner, targetProperty, accessPermissions, convertTo, convertBack)
        {
        }

        #endregion

        #region Public Properties

        public override bool CommitIsRequired => true;

        #endregion

        #region Protected Methods

        protected override void WriteCore(object value)
        {
            try
            {
                // The value is set on Owner.GetCreator(), not on Owner itself, using the target
                // property held by the base class.
                _targetProperty.SetValue(Owner.GetCreator(), value);
            }
            catch (TargetInvocationException e)
            {
                // Rethrows the exception the setter threw rather than the reflection wrapper;
                // throwing it this way resets its stack trace.
                throw e.InnerException;
            }
        }

        #endregion
    }
}
