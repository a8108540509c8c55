/*
 * Diagnostics property over a CLR property of a separate target object supplied at construction;
 * it needs no commit, skips the global access check and offers a typed Value wrapper.
 */
using System;
using System.Reflection;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.DataSources;

namespace Briretec.Mos.Core.Runtime
{
    public sealed class MonRuntimeStatisticProperty<T> : MonRuntimeReflectionProperty
    {
        private readonly object _target;


        public MonRuntimeStatisticProperty(IMonRuntimeObject owner, [NotNull] object target,
            PropertyInfo targetProperty)
            : base(owner, targetProperty)
        {
            _target = target ?? throw new ArgumentNullException(nameof(target));
        }


        protected override MonRuntimeValueStatus SetValueCore(object value)
        {
            TargetProperty.SetValue(_target, value);
            return MonValueStatus.Good;
        }

        public override bool CheckGlobalAccess => false;

        public override bool CommitIsRequired => false;

        public override MonRuntimePropertyType PropertyType => MonRuntimePropertyType.Diagnostics;

        public T Value
        {
            // Throws InvalidCastException when the actual value is not a T; the setter discards
            // the status that SetValue reports.
            get => (T)GetActualValue();
            set => SetValue(value, out _);
        }
    }
}
