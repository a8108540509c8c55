#region Using directives

using System;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataModel.Buffer;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Transactions;

#endregion

namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
	/// <summary>
	/// An abstract class representing set address.
	/// </summary>
	public abstract class MonAbstractSetAddress< TPrototype > : MonSpecificConnectorAddress< TPrototype >, IMonAbstractSetAddress
	where TPrototype : IMonAbstractSetAddressPrototype
	{
		#region Constants

		/// <summary>
		/// The default value for the <see cref="RowIndex"/> property.
		/// </summary>
		public const int DefaultRowIndex = 0;
		/// <summary>
		/// The default value for the <see cref="FieldName"/> property.
		/// </summary>
		public const string DefaultFieldName = "value";
		/// <summary>
		/// The default value for the <see cref="CursorMode"/> property.
		/// </summary>
		public const MonDataSetAddressCursorMode DefaultCursorMode = MonDataSetAddressCursorMode.First;
		/// <summary>
		/// The default value for the <see cref="DataType"/> property.
		/// </summary>
		public static readonly MonDataType DefaultDataType = MonDataType.Double;

		#endregion

		#region Protected Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="MonAbstractSetAddress{TPrototype}"/> class.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <param name="dataType">The data type.</param>
		/// <param name="options">Instance options</param>
		protected MonAbstractSetAddress( IMonContext context, MonDataType dataType, MonInstanceOptions options ) : base( context, dataType, options ) { }

		/// <summary>
		/// Builds the address from an object stamp, without instance options.
		/// </summary>
		protected MonAbstractSetAddress( MonObjectStamp stamp, MonDataType dataType ) : base( stamp, dataType ) { }

		/// <summary>
		/// Left empty so that changes in the child item collection cause no work at this level.
		/// </summary>
		protected override void ChildItemsChangedCoreHandler( object sender, IMonCollectionChangedArgs< IMonTrackingObject > args )
		{
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets the read-only status of the address.
		/// </summary>
		/// <value><strong>false</strong> by default, and inherits this
		/// value if not overridden.</value>
		/// <remarks>true indicates that the address is read-only.
		/// false indicates that the address is read/write.</remarks>
		public override bool IsReadOnly => false;

		/// <summary>
		/// Gets the value indicating whether the connector supports HistoryRead.
		/// </summary>
		public override bool SupportedHistoryRead => true;

		/// <summary>
		/// Gets the current sort order.
		/// </summary>
		public override MonDataAddressSortOrder SortOrder => MonDataAddressSortOrder.AnyOrder;

		/// <summary>
		/// Gets or sets the row index of the SetAddress.
		/// </summary>
		/// <value>By default, an integer indicating the first row of the SetAddress.</value>
		[MonPermission( MonTagPermissions.UpdateTag )]
		[MonCallerAccess]
		public int RowIndex
		{
			get => _rowIndex;
			// Any int is stored as given, including negative values; no range check is made here.
			set => _rowIndex = value;
		}

		/// <summary>
		/// Gets or sets the name of the specific field to populate on a limited
		/// node read operation.
		/// </summary>
		/// <value>By default, "value".</value>
		[MonPermission( MonTagPermissions.UpdateTag )]
		[MonCallerAccess]
		public string FieldName
		{
			get => _fieldName;
			// The value is stored as given, so null or an empty name is kept as is.
			set => _fieldName = value;
		}

		/// <summary>
		/// Gets or sets the data set address cursor mode.
		/// </summary>
		/// <value>The cursor mode.</value>
		[MonPermission( MonTagPermissions.UpdateTag )]
		[MonCallerAccess]
		public MonDataSetAddressCursorMode CursorMode
		{
			get => _cursorMode;
			// Any enum value, including one without a named member, is stored unchanged.
			set => _cursorMode = value;
		}

		#endregion

		#region Private Fields

		/// <summary>
		/// The string must match the property name exactly, so renaming RowIndex means updating
		/// this list too; the field starts at 0, which equals DefaultRowIndex.
		/// </summary>
		[MonAspectSettings( RelatedProperties = new[] { "RowIndex" } )]
		private int _rowIndex;

		/// <summary>
		/// Links this field to FieldName by name. Its initial value repeats DefaultFieldName, so a
		/// change to one must be made to the other as well.
		/// </summary>
		[MonAspectSettings( RelatedProperties = new[] { "FieldName" } )]
		private string _fieldName = "value";

		/// <summary>
		/// Links this field to CursorMode by name. The field starts at the enum's zero value rather
		/// than being set from DefaultCursorMode.
		/// </summary>
		[MonAspectSettings( RelatedProperties = new[] { "CursorMode" } )]
		private MonDataSetAddressCursorMode _cursorMode;

		#endregion
	}
}
