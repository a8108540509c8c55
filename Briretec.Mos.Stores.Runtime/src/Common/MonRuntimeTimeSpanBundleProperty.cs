using System;
using System.Reflection;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.Json;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Stores.Runtime;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Stores.Pgsql.Runtime;
using Newtonsoft.Json.Linq;

namespace Briretec.Mos.Stores.Runtime.Common
{
    /// <summary>
    /// Represents a time span entry to present a time span bundle object.
    /// </summary>
    public class MonRuntimeTimeSpanBundleProperty :
        MonRuntimeDesignProperty
    {
        #region Instantiation

        /// <summary>
        /// Constructs a instance.
        /// </summary>
        /// <param name="owner">An owner of this property.</param>
        /// <param name="targetProperty">A <see cref="PropertyInfo"/> of the target property.</param>
        public MonRuntimeTimeSpanBundleProperty(
            IMonRuntimePgsqlStoreProvider owner,
            PropertyInfo targetProperty)
            : base(owner)
        {
            // The target property is required because the name and every write depend on it.
            if (targetProperty == null)
            { throw new ArgumentNullException("targetProperty"); }

            _targetProperty = targetProperty;
        }

        #endregion

        #region Overriddend methods

        /// <summary>
        /// Converts outside value to inside value in the property.
        /// </summary>
        /// <param name="sourceValue">An outside value.</param>
        /// <returns>A converted value.</returns>
        protected override object ConvertTo(
            object sourceValue)
        {
            // A null bundle becomes null instead of throwing, because of the null-conditional
            // call.
            return ((MonTimeSpanBundle)sourceValue)?.ToString();
        }

        /// <summary>
        /// Converts inside value to outside value in the property.
        /// </summary>
        /// <param name="actualValue">An inside value.</param>
        /// <returns>A converted value.</returns>
        protected override object ConvertBack(
            object actualValue)
        {
            // An empty, null or whitespace-only entry gives a zero span instead of failing. For
            // example, "" gives TimeSpan.Zero, and "01:30:00" gives 1 hour 30 minutes.
            var stringValue = actualValue?.ToString();
            if (!string.IsNullOrWhiteSpace(stringValue))
                return new MonTimeSpanBundle(TimeSpan.Parse(stringValue));
            return new MonTimeSpanBundle(TimeSpan.Zero);
        }

        /// <summary>
        /// Sets the value of the specified object.
        /// </summary>
        /// <param name="value">A value to set.</param>
        /// <returns>An enumerated value that indicates the set value status.</returns>
        protected override MonRuntimeValueStatus SetValueCore(
            object value)
        {
            // Set the value
            _targetProperty.SetValue(Owner.GetCreator(), value);
            // The status is always Good once SetValue returns; a failure surfaces as an exception,
            // not as a status.
            return MonValueStatus.Good;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the property name.
        /// </summary>
        public override string Name
        {
            // The displayed name follows the reflected property, so renaming that property changes
            // the key under which this setting appears.
            get { return _targetProperty.Name; }
        }

        /// <summary>
        /// Gets whether the property is read only.
        /// </summary>
        public override bool IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Gets the object type for the value.
        /// </summary>
        public override Type ObjectType
        {
            get { return typeof(string); }
        }

        /// <summary>
        /// Gets whether this entry is required to commit after modification.
        /// </summary>
        public override bool CommitIsRequired
        {
            get { return true; }
        }

        #endregion

        #region Variables

        /// <summary>
        /// A <see cref="PropertyInfo"/> of the target property.
        /// </summary>
        private readonly PropertyInfo _targetProperty;

        #endregion
    }
}
