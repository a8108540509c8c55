/*
 * Prototype for custom time-series store addresses, the one address kind here that carries its own
 * data, a string Key. The key is either copied from an existing address or set to a fixed default,
 * then written into each new address by Fill. It also takes part in hashing, equality and
 * ToString. The Key property raises a change notification on every set. Its validation attributes
 * reject blank values, leading or trailing spaces, and a set of punctuation characters.
 */
using System;
using System.Collections.Generic;
using Briretec.Common.Utils;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.StoreAddresses;
using Briretec.Mos.Core.Validation;

namespace Briretec.Mos.Stores.Common.Addresses
{
	public abstract class MonTimeSeriesDbStoreCustomAddressPrototype<TAddress>
		: MonTimeSeriesDbStoreAddressPrototype<TAddress>,
		  IMonTimeSeriesDbStoreCustomAddressPrototype
		where TAddress : IMonTimeSeriesDbStoreCustomAddress
	{
		#region .  Protected Interface .
		protected MonTimeSeriesDbStoreCustomAddressPrototype(MonPrototypeSettings settings)
			: base (Array.Empty<IMonObjectPrototype> (), settings)
		{
			// A new prototype starts with a fixed, non-blank key literal rather than null.
			Key = "jMGAG/qzhESnUuXMdJV9Aw==";
		}

		protected MonTimeSeriesDbStoreCustomAddressPrototype(TAddress original, MonPrototypeSettings settings)
			: base (original, settings)
		{
			Key = original.Key;
		}

		protected MonTimeSeriesDbStoreCustomAddressPrototype(IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings)
			: base (childPrototypes, settings)
		{
			// empty
		}
		#endregion


		#region .  Overriden members .
		protected override void Fill(TAddress newObject)
		{
			base.Fill (newObject);
			newObject.Key = Key;
		}

		public override string ToString()
		{
			return MonTimeSeriesDbStoreCustomAddress<IMonTimeSeriesDbStoreCustomAddressPrototype>.GetDisplayText (Key);
		}

		protected override void GetHashCodeCore(IList<object> objects)
		{
			base.GetHashCodeCore (objects);
			objects.Add (Key);
		}

		protected override void EqualsCore(IMonStoreAddressPrototype prot, MonImmutableFalse trigger)
		{
			base.EqualsCore (prot, trigger);
			// Different concrete types never match, so keys are compared only between prototypes
			// of the same class, and the early return skips the cast.
			if (prot.GetType () != GetType ())
			{
				trigger.TurnOff ();
				return;
			}
			var cast = (IMonTimeSeriesDbStoreCustomAddressPrototype) prot;
			trigger.TurnOffIf (
				() => !String.Equals (Key, cast.Key, StringComparison.Ordinal));
		}
		#endregion


        #region .  Component models .
		private string _key;

		[MonBlankValidation (FieldName = "ID")]
		[MonNotBeginOrEndWithSpaceValidation (FieldName = "ID", Mode = MonNotBeginOrEndWithSpaceValidator.ValidationMode.BeginAndEnd)]
		[MonIllegalCharactersValidation (FieldName = "ID", IllegalCharacters = "%!@#$%^&*?><,:;\'\\|}]{[~`.")]
		public string Key
		{
			get { return _key; }
			set
			{
				_key = value;
				RaisenPropertyChanged ("Key");
			}
		}
		#endregion
	}
}
