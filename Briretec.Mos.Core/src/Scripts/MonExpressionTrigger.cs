/*
 * Provides the abstract base for expression triggers, typed by a prototype interface and
 * identified by a MonTextId. It passes both construction routes to its base class and re-exposes
 * ID with an update-expression permission and caller access.
 */
using System.ComponentModel;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.Collections;
using Briretec.Mos.Core.ObjectModel.References;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Scripts.Runtime;
using Briretec.Mos.Core.Transactions;

namespace Briretec.Mos.Core.Scripts
{
	[MonObjectMetadata(typeof(MonObjectMetadata), "ExpressionTriggerGeneric1Properties", null)]
	public abstract class MonExpressionTrigger<T>: MonTextIdObject<MonExpression, IMonRuntimeExpressionTrigger, T>, IMonExpressionTrigger
	    where T: IMonExpressionTriggerPrototype
	{
		protected MonExpressionTrigger( IMonContext context, MonTextId id, MonInstanceOptions options )
			: base(context, id, options )
		{}

		protected MonExpressionTrigger( MonTextId id, MonObjectStamp stamp )
			: base(id, stamp )
		{
		}

		/// <summary>
		/// The getter and setter only forward to the base ID; the override adds just these
		/// attributes.
		/// </summary>
		[MonPermission(MonScriptPermissions.UpdateExpression)]
        [DisplayName("Name")]
        [MonCallerAccess(IsAllowed = true)]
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
    }
}
