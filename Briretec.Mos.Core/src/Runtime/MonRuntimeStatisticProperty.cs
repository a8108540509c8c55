/*
 * Statistic property whose value lives on the runtime object itself; it needs no commit, and it
 * forwards optional access permissions and conversion delegates to the base class.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Briretec.Mos.Core.Transactions;

namespace Briretec.Mos.Core.Runtime
{
    /// <summary>
    /// Property that wraps CLR property from runtime object
    /// </summary>
    public sealed class MonRuntimeStatisticProperty : MonRuntimeReflectionProperty
    {
        #region Constructors

        public MonRuntimeStatisticProperty(IMonRuntimeObject owner, PropertyInfo targetProperty, IEnumerable<Enum> accessPermissions = null, Func<object, object> convertTo = null, Func<object, object> convertBack = null)
            : base(owner, targetProperty, accessPermissions, convertTo, convertBack)
        {
        }

        #endregion

        #region Public Properties

        public override bool CommitIsRequired => false;

        #endregion

        #region Protected Methods

        protected override void WriteCore(object value)
        {
            try
            {
                // The target is the owner itself, whereas the design property writes to the
                // owner's creator.
                _targetProperty.SetValue(Owner, value);
            }
            catch (TargetInvocationException e)
            {
                // Rethrows the setter's own exception instead of the reflection wrapper, so
                // callers can catch its actual type.
                throw e.InnerException;
            }
        }

        #endregion
    }
}
