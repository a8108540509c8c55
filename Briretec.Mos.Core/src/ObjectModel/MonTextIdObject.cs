using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.DataModel.Buffer;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel.Collections;
using Briretec.Mos.Core.ObjectModel.References;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Core.Validation;
using System;
using System.Linq;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.ObjectModel
{
    /// <summary>
    /// Avec Context.
    /// Avec ID Auto Generated for a Client Context.
    /// Avec ID Validation at Runtime.
    /// </summary>
    public abstract class MonTextIdObject<TParent, TRTObject, TPrototype> 
        : MonTrackingObject<MonTextId, TParent, TRTObject, TPrototype>
        , IMonTextIdObject
        , IMonIndexInfoProvider
        where TParent : IMonContextDependent, IMonTrackingObject
        where TRTObject : IMonRuntimeObject
        where TPrototype : IMonObjectPrototype
    {
        /// <summary>
        /// Derived from ID.Text and never set directly; stays null until a client context with
        /// generation enabled derives it.
        /// </summary>
        MonAlphanumericExpression _alphanumericId;

        IMonIndexInfo IMonIndexInfoProvider.Index
        {
            get;
        } = new MonHybridIndexInfo(1);

        protected MonTextIdObject([NotNull] IMonContext context, MonTextId id, MonInstanceOptions options) : base(context, id, options)
        {
        }

        [JsonConstructor]
        protected MonTextIdObject(MonTextId id, MonObjectStamp stamp) : base(id, stamp)
        {
        }

        /// <summary>
        /// Gets the Textual ID auto-generated from the <see cref="MonTextIdObject{TParent, TRTObject, TPrototype}.ID"/>.
        /// Instances from Server Context has no value.
        /// </summary>
        [MonIgnoreMetadata]
        public MonAlphanumericExpression AlphanumericId
        {
            get
            {
                return _alphanumericId;
            }
        }

        /// <summary>
        /// Gets or sets the object's identifier.
        /// </summary>
        /// <value>The object's identifier.</value>
        [MonTextIdValidation]
        [MonCallerAccess]
        [MonAspectSettings(SkipWarning = true)]      // Cannot appear in OM0003 because of set method.
        public override MonTextId ID
        {
            get
            {
                return base.ID;
            }
            set
            {
                base.ID = value;
            }
        }

        /// <summary>
        /// Interceptor for on <see cref="Initialize"/> completed event.
        /// </summary>
        /// <param name="origin"></param>
        protected override void InitializeCompletedInterceptor(MonInitializationOrigin origin)
        {
            // Base initialization runs first so Context and ID are in place before the
            // alphanumeric form is derived from them.
            base.InitializeCompletedInterceptor(origin);

            var cltCtx = Context as IMonClientContext;

            // The alphanumeric form is derived only for client contexts that request it; in a
            // server context, or when the flag is off, the field keeps whatever it last held.
            if (cltCtx != null && cltCtx.ShouldGenerateAlphanumericId)
            {
                if (origin == MonInitializationOrigin.Deserialization || (object)ID != null)
                {
                    // Objects rebuilt by deserialization, and objects from any other origin whose
                    // ID is already set, get the alphanumeric form here.
                    _alphanumericId = MonAlphanumericExpression.GenerateFromString(ID.Text);
                }
            }
        }

        /// <summary>
        /// Interceptor for property changed.
        /// </summary>
        /// <param name="args"></param>
        protected override void PropertyChangedInterceptor(System.ComponentModel.PropertyChangedEventArgs args)
        {
            // The base interceptor runs before the alphanumeric form is re-derived.
            base.PropertyChangedInterceptor(args);

            var cltCtx = Context as IMonClientContext;

            if (cltCtx != null && cltCtx.ShouldGenerateAlphanumericId)
            {
                // The property name is compared as a literal string, so renaming ID without
                // updating this check would silently stop the alphanumeric form from following the
                // ID.
                if (args.PropertyName == "ID")
                {
                    _alphanumericId = MonAlphanumericExpression.GenerateFromString(ID.Text);
                }
            }
        }
    }
}
