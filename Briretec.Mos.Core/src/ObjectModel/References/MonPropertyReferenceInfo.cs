using System;
using System.Reflection;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Runtime;

namespace Briretec.Mos.Core.ObjectModel.References
{
    /// <summary>
    /// Tells that a property of one object refers to another object (the target, which holds this
    /// information). References are worked out again at every start and are never stored.
    /// </summary>
    public sealed class MonPropertyReferenceInfo :
        MonTrackingObject<MonReferenceId, IMonSummaryTrackingObject, IMonRuntimeObject, IMonObjectPrototype>,
        IMonPropertyReferenceInfo
    {
        internal MonPropertyReferenceInfo([NotNull] IMonTrackingObject propertyOwner, [NotNull] PropertyInfo property, [CanBeNull] IMonContext context)
            : base(new MonReferenceId(propertyOwner, property?.Name ?? throw new ArgumentNullException(nameof(property))), MonObjectStamp.Fiction)
        {
            PropertyOwner = propertyOwner;
            Property = property;

            if (context != null)
                ((IMonTrackingObjectInternal)this).SetContext(context);
        }

        public IMonTrackingObject PropertyOwner { get; }

        public PropertyInfo Property { get; }

        public override bool HasRuntimeObject => false;

        /// <summary>
        /// Resets the referring property of the owner, as the target has gone.
        /// </summary>
        public void Reset()
        {
            ((IMonTrackingObjectInternal)PropertyOwner).ResetReference(this);
        }

        protected override void ChildItemsChangedCoreHandler(object sender, IMonCollectionChangedArgs<IMonTrackingObject> args)
        {
        }

        /// <summary>
        /// References are worked out from the objects that make them, so they are not prototyped.
        /// </summary>
        public override IMonObjectPrototype GetKnownPrototype(MonPrototypeSettings settings)
        {
            throw new NotSupportedException();
        }
    }
}
