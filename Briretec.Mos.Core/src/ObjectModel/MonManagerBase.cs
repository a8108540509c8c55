/*
 * Base for static, context-owned managers identified by a text ID. The constructor marks the
 * object unchanged, parents it to the context and flags it initialized, so a new manager starts in
 * a committed state. The ID may be assigned only while it is still null. The stamp is built from
 * the context's server UID and a predefined serial number looked up by the ID text. Fill clears
 * the changed state, then runs FillCore with the undo engine bypassed.
 */
namespace Briretec.Mos.Core.ObjectModel
{
	using System;

	using Briretec.Mos.Core.DataModel;
	using Briretec.Mos.Core.Metadata;
	using Briretec.Mos.Core.Properties;
	using Briretec.Mos.Core.Runtime;

	using Briretec.Mos.Core.Transactions;
	using Briretec.Mos.Core.Utils;
	using Briretec.Mos.Core.ObjectModel.References;
	using Briretec.Mos.Core.DataModel.Buffer;

	[MonObjectMetadata(typeof(MonObjectMetadata), "ManagerBaseProperties")]

	public abstract class MonManagerBase<TRTObject, TPrototype> : MonTextIdObject<IMonContext, TRTObject, TPrototype>, IMonManager
		where TRTObject : IMonRuntimeObject
		where TPrototype : IMonObjectPrototype
	{
		private MonObjectStamp _stamp;

		protected abstract void FillCore(IMonObjectTreeInfo objectTree);

		protected MonManagerBase([NotNull]IMonContext context, MonTextId id, MonInstanceOptions options)
			: base(context, id, options)
		{
			State.SetAsUnchanged();

			((IMonTrackingObjectInternal)this).SetParent(context);
			((IMonTrackingObjectInternal)this).Initialized(MonInitializationOrigin.NewInstance);
			((IMonProvideObjectMetaInfo)this).MetaInfo.IsInitialized = true;
		}

		#region ID

		[MonCallerAccess(IsAllowed = false)]
		public override MonTextId ID
		{
			get { return GetID(); }

			[MonSetIDCallerAccess()]
			set { SetID(value); }
		}

		private MonTextId GetID()
		{
			return base.ID;
		}

		private void SetID(MonTextId value)
		{
			if (ID != null)
				throw new NotSupportedException();

			base.ID = value;
		}
		#endregion ID

		public override bool IsStatic { get { return true; } }

		public override MonObjectStamp Stamp
		{
			get
			{
				// The cached stamp is rebuilt when none exists yet or when its Uuid differs from
				// the server UID the context reports now. Otherwise the same instance is returned.
				if (_stamp == null || _stamp.Uuid != Context.GetServerUid())
				{
					long serialNumber = MonObjectStamp.PredefinedSerialNumbers.GetByFirst(ID.Text);
					_stamp = new MonObjectStamp(Context.GetServerUid(), serialNumber);
				}
				return _stamp;
			}
		}

		public void Fill(IMonObjectTreeInfo objectTree)
		{
			State.SetAsUnchanged();
			MonMosUtils.RunWithoutUndoEngine(this, man => man.FillCore(objectTree));
		}
	}
}
