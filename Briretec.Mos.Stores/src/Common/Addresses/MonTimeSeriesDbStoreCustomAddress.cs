/*
 * Abstract time-series store address that is identified by a single string key. New instances
 * start with a default key. The key is checked by attribute-driven validators and guarded by the
 * time-series update permission. When two addresses have the same concrete type, they order by
 * key.
 */
using System;
using System.ComponentModel;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.StoreAddresses;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Validation;

namespace Briretec.Mos.Stores.Common.Addresses
{
	public abstract partial class MonTimeSeriesDbStoreCustomAddress<TPrototype> : MonTimeSeriesDbStoreAddress<TPrototype>, IMonTimeSeriesDbStoreCustomAddress
		where TPrototype:IMonTimeSeriesDbStoreCustomAddressPrototype
	{
		// IMPORTANT: Do not rely on changing this value in any scenario such as DB migration, ...
		public const string DEFAULT_KEY = "jMGAG/qzhESnUuXMdJV9Aw==";
		public const string KEY_PROPERTY_DISPLAY_NAME = "ID";
		/// <summary>
		/// The list leaves out letters, digits, '+', '/' and '=', so any Base64-alphabet key passes
		/// the illegal-character check.
		/// </summary>
		public const string ILLEGAL_CHARACTERS_WITHOUT_BASE64 = "%!@#$%^&*?><,:;'\\|}]{[~`.";

		protected MonTimeSeriesDbStoreCustomAddress(IMonContext context, MonInstanceOptions options)
			: base(context, options)
		{
		}

		protected MonTimeSeriesDbStoreCustomAddress(MonObjectStamp stamp)
			: base(stamp)
		{
		}

		/// <summary>
		/// This address accepts no child items, so any child-collection change notice that reaches
		/// it throws.
		/// </summary>
		protected override void ChildItemsChangedCoreHandler(object sender, IMonCollectionChangedArgs<IMonTrackingObject> args)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Returns the key unchanged.
		/// </summary>
		internal static string GetDisplayText(string key)
		{
			return key;
		}

		/// <summary>
		/// A null other, or one of a different concrete type, goes to the base comparison. Only
		/// same-type addresses compare by key, ordinally, so "B" sorts before "a" because 66 &lt;
		/// 97.
		/// </summary>
		public override int CompareTo(IMonStoreAddress other)
		{
			if (other?.GetType() == GetType())
			{
				var otherAddress = (IMonTimeSeriesDbStoreCustomAddress)other;
				return string.Compare(Key, otherAddress.Key, StringComparison.Ordinal);
			}
			return base.CompareTo(other);
		}

		/// <summary>
		/// Uses the type name, so every instance of one subclass gets the same sorting string
		/// whatever its key.
		/// </summary>
		public override string SortingString => GetType().Name;

		/// <summary>
		/// Setting the key needs the update-time-series permission. It must not be blank, must not
		/// begin or end with a space (strict mode), and must hold none of the illegal characters;
		/// errors name the field "ID".
		/// </summary>
		[MonCallerAccess]
		[MonPermission(MonTimeSeriesPermissions.UpdateTimeSeries)]
		[DisplayName(KEY_PROPERTY_DISPLAY_NAME)]
		[MonBlankValidation(FieldName = KEY_PROPERTY_DISPLAY_NAME)]
		[MonNotBeginOrEndWithSpaceValidation(FieldName = KEY_PROPERTY_DISPLAY_NAME, Mode = MonNotBeginOrEndWithSpaceValidator.ValidationMode.Strict)]
		[MonIllegalCharactersValidation(FieldName = KEY_PROPERTY_DISPLAY_NAME, IllegalCharacters=ILLEGAL_CHARACTERS_WITHOUT_BASE64)]
		public string Key
		{
			get => _key;
			set => _key = value;
		}
		/// <summary>
		/// Related to Key for the aspect framework.
		/// </summary>
		[MonInstance]
		[MonAspectSettings(RelatedProperties = new[] { nameof(Key) })]
		private string _key { get; set; } = DEFAULT_KEY;

	}
}
