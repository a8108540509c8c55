using System;
using System.Collections.Generic;
using Briretec.Mos.Core.DataSources;

namespace Briretec.Mos.Core.Runtime
{
    /// <summary>
    /// A named property of a runtime object. The owner pushes source values through UpdateValue;
    /// the property keeps them converted for clients and raises ValueChanged when they change.
    /// Writes are converted back and applied by SetValueCore.
    /// </summary>
    public abstract class MonRuntimeObjectProperty
    {
        private readonly object _sync = new object();
        private readonly Func<object, object> _convertTo;
        private readonly Func<object, object> _convertBack;
        private object _actualValue;
        private DateTime _utcTime;

        protected MonRuntimeObjectProperty(IMonRuntimeObject owner)
        {
            Owner = owner ?? throw new ArgumentNullException(nameof(owner));
            AccessPermissions = Array.Empty<Enum>();
        }

        /// <summary>
        /// The converters, when given, take the place of ConvertTo and ConvertBack.
        /// </summary>
        protected MonRuntimeObjectProperty(IMonRuntimeObject owner, IEnumerable<Enum> accessPermissions,
            Func<object, object> convertTo, Func<object, object> convertBack)
            : this(owner)
        {
            AccessPermissions = accessPermissions ?? Array.Empty<Enum>();
            _convertTo = convertTo;
            _convertBack = convertBack;
        }

        public event EventHandler<MonRuntimePropertyValueChangedArgs> ValueChanged;

        public IMonRuntimeObject Owner { get; }

        public IEnumerable<Enum> AccessPermissions { get; }

        public abstract string Name { get; }

        public abstract bool IsReadOnly { get; }

        public abstract Type ObjectType { get; }

        /// <summary>
        /// True when a write changes the design object and takes effect only after a commit.
        /// </summary>
        public abstract bool CommitIsRequired { get; }

        public virtual bool CheckGlobalAccess => false;

        public virtual MonRuntimePropertyType PropertyType =>
            CommitIsRequired ? MonRuntimePropertyType.Design : MonRuntimePropertyType.Diagnostics;

        /// <summary>
        /// Time in UTC of the last change of the value.
        /// </summary>
        public DateTime UtcTime
        {
            get
            {
                lock (_sync)
                {
                    return _utcTime;
                }
            }
        }

        protected virtual object ConvertTo(object sourceValue)
        {
            return sourceValue;
        }

        protected virtual object ConvertBack(object actualValue)
        {
            return actualValue;
        }

        protected virtual MonRuntimeValueStatus SetValueCore(object value)
        {
            WriteCore(value);
            return MonValueStatus.Good;
        }

        protected virtual void WriteCore(object value)
        {
            throw new NotSupportedException(Name);
        }

        private object ConvertToValue(object sourceValue)
        {
            return _convertTo != null ? _convertTo(sourceValue) : ConvertTo(sourceValue);
        }

        private object ConvertBackValue(object actualValue)
        {
            return _convertBack != null ? _convertBack(actualValue) : ConvertBack(actualValue);
        }

        /// <summary>
        /// Takes a new source value from the owner; ValueChanged is raised only when the converted
        /// value differs from the one held.
        /// </summary>
        public void UpdateValue(object sourceValue)
        {
            var actualValue = ConvertToValue(sourceValue);
            DateTime utcTime;
            lock (_sync)
            {
                if (Equals(_actualValue, actualValue) && _utcTime != default(DateTime))
                {
                    return;
                }

                _actualValue = actualValue;
                _utcTime = utcTime = DateTime.UtcNow;
            }

            ValueChanged?.Invoke(this, new MonRuntimePropertyValueChangedArgs(actualValue, utcTime));
        }

        public object GetActualValue()
        {
            lock (_sync)
            {
                return _actualValue;
            }
        }

        /// <summary>
        /// Writes a client value. A property that needs no commit takes the value at once; the one
        /// returned through actualValue is the value as the property shows it.
        /// </summary>
        public MonRuntimeValueStatus SetValue(object value, out object actualValue)
        {
            if (IsReadOnly)
            {
                actualValue = GetActualValue();
                return MonValueStatus.BadNotWritable;
            }

            var sourceValue = ConvertBackValue(value);
            var status = SetValueCore(sourceValue);

            if (CommitIsRequired)
            {
                actualValue = ConvertToValue(sourceValue);
            }
            else
            {
                UpdateValue(sourceValue);
                actualValue = GetActualValue();
            }

            return status;
        }

        public override string ToString()
        {
            return $"{Name}={GetActualValue()}";
        }
    }
}
