/*
 * Defines a trigger bound to exactly one MonTag source, serialized under the short JSON name
 * "src", which builds its own prototype and runtime instance. The source is assigned by a
 * permission-guarded path setter that looks up a similar tag in the trigger's context; the public
 * overload first turns a tag into its weak path. Resetting the Source reference makes the trigger
 * delete itself from its parent.
 */
using System;
using System.ComponentModel;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.Collections;
using Briretec.Mos.Core.DataModel.Buffer;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.References;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Scripts.Runtime;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.Transactions;
using Newtonsoft.Json;
using PostSharp.Patterns.Model;

namespace Briretec.Mos.Core.Scripts
{
	[MonObjectMetadata(typeof(MonObjectMetadata), "DataTriggerProperties", "DataTriggerPropertiesOrder")]
	public sealed class MonDataTrigger: MonExpressionTrigger<MonDataTriggerPrototype>, IMonCommonDataTrigger
	{
        #region Constants

        public const string SOURCE_MIN_NAME = "src";

        #endregion

        /// <summary>
        /// Child collection changes are not supported for this trigger type, so any call throws.
        /// </summary>
        protected override void ChildItemsChangedCoreHandler( object sender, IMonCollectionChangedArgs<IMonTrackingObject> args )
        {
            throw new NotSupportedException();
        }

        public override MonDataTriggerPrototype GetKnownPrototype( MonPrototypeSettings settings )
        {
            return new MonDataTriggerPrototype(this, settings);
        }

        protected override IMonRuntimeExpressionTrigger GetRuntimeInstanceImpl()
        {
            return new MonRuntimeDataTrigger(this);
        }

        protected override void ResetReferenceHandler( System.Reflection.PropertyInfo propertyInfo )
        {
            base.ResetReferenceHandler(propertyInfo);
            // When the reset property is Source, the trigger asks its parent to delete it.
            if (nameof(Source).Equals(propertyInfo.Name))
            {
                this.Parent.DeleteTriggers(new IMonExpressionTrigger[] { this });
            }
        }

		[MonPermission(MonScriptPermissions.UpdateExpression)]
		[MonCallerAccess]
		[DisplayName("Set data source")]
		private void SetDataSource( MonWeakPath path )
		{
			if (path == null)
			{
				throw new ArgumentNullException("path");
			}

            // The path is resolved in this trigger's context, and a path with no matching tag is
            // rejected with ArgumentException.
            MonTag source = MonPathUtils.FindSimilarObject<MonTag>(path, this.Context);
            if (source == null) { throw new ArgumentException("path"); }

            // The assignment goes through MonPropertyCallerInfo rather than writing the field
            // directly.
            MonPropertyCallerInfo.Set(this, nameof(Source), source);
		}

		public void SetDataSource( MonTag source )
		{
			if (source == null)
			{
				throw new ArgumentNullException("source");
			}

			// The tag is converted to its weak path, so both overloads share the private lookup
			// and assignment.
			var weakPath = MonPathUtils.GetObjectWeakPath(source);
			this.SetDataSource(weakPath);
		}

		[JsonProperty(SOURCE_MIN_NAME)]
        [DisplayName("Data Source")]
        [MonObjectReference]
        public MonTag Source
		{
			get { return _source; }
			private set { _source = value; }
        }

        /// <summary>
        /// Aspect settings relate this field to the Source property.
        /// </summary>
        [MonAspectSettings( RelatedProperties= new [] { nameof(Source) } )]
        private MonTag _source;

		internal MonDataTrigger( IMonContext context, MonTextId id, MonTag source, MonInstanceOptions options)
			: base(context, id, options )
		{
            // Both constructors reject a null source.
            this._source = source ?? throw new ArgumentNullException(nameof(source));
		}

		protected MonDataTrigger( MonTextId id, MonObjectStamp stamp, MonTag source )
			: base(id, stamp )
		{
            this._source = source ?? throw new ArgumentNullException(nameof(source));
		}
	}
}
