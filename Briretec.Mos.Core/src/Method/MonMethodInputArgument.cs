/*
 * Represents an input argument of a method and ties the generic method argument base to its own
 * prototype and runtime types. Prototypes and runtime objects are built on demand from the current
 * instance. Change notifications for child items are refused.
 */
using System.Xml.Serialization;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.DataModel.Buffer;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.Collections;
using Briretec.Mos.Core.ObjectModel.References;
using Briretec.Mos.Core.Runtime.Method;
using Briretec.Mos.Core.Transactions;

namespace Briretec.Mos.Core.Method {
   
    [MonObjectMetadata(typeof(MonObjectMetadata), null, "MethodInputArgumentPropertiesOrder")]
    [ObservableFullMemberwiseClonable, DefaultInstanceProvider(typeof(MonMethodInputArgumentPrototype))]
    public sealed partial class MonMethodInputArgument : MonMethodArgument<MonMethodInputArgumentPrototype, MonRuntimeMethodInputArgument>, IMonMethodInputArgument {
        internal MonMethodInputArgument(IMonContext context, MonTextId id, MonInstanceOptions options) : base(context, id, options) {
        }

        private MonMethodInputArgument(MonTextId id, MonObjectStamp stamp) : base(id, stamp) {
        }

        /// <summary>
        /// Any change to the child collection that reaches this argument fails with
        /// NotSupportedException.
        /// </summary>
        protected override void ChildItemsChangedCoreHandler(object sender, IMonCollectionChangedArgs<IMonTrackingObject> args) {
            throw new System.NotSupportedException();
        }

        public override MonMethodInputArgumentPrototype GetKnownPrototype(MonPrototypeSettings settings) {
            // Each call builds a new prototype from this instance and the given settings, and
            // nothing is cached.
            return  new MonMethodInputArgumentPrototype(this, settings);
        }
            
        protected override MonRuntimeMethodInputArgument GetRuntimeInstanceImpl() {
            // The runtime wrapper is created with this argument as its creator.
            return new MonRuntimeMethodInputArgument(this);
        }
    }
}
