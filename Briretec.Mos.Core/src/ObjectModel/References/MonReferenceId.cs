using System;
using Briretec.Mos.Core.Annotations;

namespace Briretec.Mos.Core.ObjectModel.References
{
    /// <summary>
    /// The id of a reference: the object whose property refers to the target, and the name of
    /// that property. Two ids are equal when they name the same property of the very same object.
    /// </summary>
    public sealed class MonReferenceId : MonIdBase
    {
        public MonReferenceId([NotNull] IMonTrackingObject propertyOwner, [NotNull] string propertyName)
        {
            PropertyOwner = propertyOwner ?? throw new ArgumentNullException(nameof(propertyOwner));
            PropertyName = propertyName ?? throw new ArgumentNullException(nameof(propertyName));
        }

        public IMonTrackingObject PropertyOwner { get; }

        public string PropertyName { get; }

        /// <summary>
        /// A reference id follows its reference and never changes.
        /// </summary>
        public override bool CanBeChanged => false;

        protected override bool EqualsCore(MonIdBase other)
        {
            return other is MonReferenceId id
                   && ReferenceEquals(PropertyOwner, id.PropertyOwner)
                   && PropertyName == id.PropertyName;
        }

        protected override int GetHashCodeCore()
        {
            return HashCode.Combine(System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(PropertyOwner), PropertyName);
        }

        protected override int CompareToCore(MonIdBase other)
        {
            return string.CompareOrdinal(ToString(), other.ToString());
        }

        public override string ToString()
        {
            return PropertyOwner.GetId() + "." + PropertyName;
        }
    }
}
