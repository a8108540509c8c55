/*
 * Represents a method output argument in the object model and links it to two other forms.
 * GetKnownPrototype snapshots it into a MonMethodOutputArgumentPrototype, whose CreateObject later
 * rebuilds one through the owner's AddMethodOutputArgumentInternal. GetRuntimeInstanceImpl wraps
 * it in a MonRuntimeMethodOutputArgument for execution.
 */
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.Collections;
using Briretec.Mos.Core.ObjectModel.References;
using Briretec.Mos.Core.Runtime.Method;
using Briretec.Mos.Core.Transactions;
using PostSharp.Patterns.Model;

namespace Briretec.Mos.Core.Method
{
    [MonObjectMetadata(typeof(MonObjectMetadata), null, "MethodOutputArgumentPropertiesOrder")]
    public sealed class MonMethodOutputArgument : MonMethodArgument<MonMethodOutputArgumentPrototype, MonRuntimeMethodOutputArgument>,
        IMonMethodOutputArgument
    {
        internal MonMethodOutputArgument(IMonContext context, MonTextId id, MonInstanceOptions options)
            : base(context, id, options)
        {
        }

        protected MonMethodOutputArgument(MonTextId id, MonObjectStamp stamp)
            : base(id, stamp)
        {
        }

        /// <summary>
        /// Output arguments take no child tracking objects, so any child-collection change routed
        /// here fails with NotSupportedException.
        /// </summary>
        protected override void ChildItemsChangedCoreHandler(object sender, IMonCollectionChangedArgs<IMonTrackingObject> args)
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// The prototype reads Description and DataType from this argument once, in its
        /// constructor.
        /// </summary>
        public override MonMethodOutputArgumentPrototype GetKnownPrototype(MonPrototypeSettings settings)
        {
            return new MonMethodOutputArgumentPrototype(this, settings);
        }

        protected override MonRuntimeMethodOutputArgument GetRuntimeInstanceImpl()
        {
            return new MonRuntimeMethodOutputArgument(this);
        }
    }

}
