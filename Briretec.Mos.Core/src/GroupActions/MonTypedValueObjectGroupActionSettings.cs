/*
 * Base settings for group actions on typed value objects. There are two settings: a data type,
 * which defaults to Double, and a strict conversion flag. Each has a Modify flag that says whether
 * it should be applied. CanPerform returns true when either Modify flag is set, and otherwise asks
 * the base class. The properties are virtual, so derived settings can override them.
 */
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Metadata;
using System.ComponentModel;

namespace Briretec.Mos.Core.GroupActions
{
	[MonObjectMetadata(typeof(MonObjectMetadata), "TypedValueObjectGroupActionSettingsProperties")]
	public abstract class MonTypedValueObjectGroupActionSettings : MonGroupActionSettingsBase, IMonTypedValueObjectGroupActionSettings
	{
		private MonDataType _dataType = MonDataType.Double;
		private bool _modifyDataType;
		private bool _modifyIsStrict;
		private bool _isStrict;

		public override bool CanPerform()
		{
			// Either Modify flag is enough; the DataType and IsStrict values themselves are not
			// looked at here.
			if (ModifyDataType || ModifyIsStrict)
				return true;

			return base.CanPerform();
		}

		[DisplayName("Modify \"Data Type\"")]
		public virtual bool ModifyDataType
		{
			get => _modifyDataType;
			set
			{
				_modifyDataType = value;
				RaisePropertyChanged(nameof(ModifyDataType));
			}
		}

		[DisplayName("Data Type")]
		public virtual MonDataType DataType
		{
			get 
			{
				return _dataType;
			}
			set { _dataType = value; RaisePropertyChanged(nameof(DataType)); }
		}

		[DisplayName("Modify \"Strict\"")]
		public virtual bool ModifyIsStrict
		{
			get => _modifyIsStrict;
			set { _modifyIsStrict = value; RaisePropertyChanged(nameof(ModifyIsStrict)); }
		}

		[DisplayName("Strict Data Type Conversion")]
		public virtual bool IsStrict { 
			get => _isStrict; 
			set 
			{ 
				_isStrict = value; 
			}
		}
	}
}
