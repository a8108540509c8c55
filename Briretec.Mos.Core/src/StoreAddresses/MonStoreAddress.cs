using System;
using System.ComponentModel;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.StoreAddresses.Runtime;
using Briretec.Mos.Core.Transactions;

namespace Briretec.Mos.Core.StoreAddresses
{
	/// <summary>
	/// <para><i>en:</i> Represents a base store address.</para>
	/// <para><i>de:</i> Stellt eine basis Speicheradresse dar.</para>
	/// </summary>
	public abstract class MonStoreAddress<TPrototype> : MonSingleIdObject<Briretec.Mos.Core.TimeSeries.MonTimeSeries, Briretec.Mos.Core.StoreAddresses.Runtime.MonRuntimeStoreAddress, TPrototype>, Briretec.Mos.Core.StoreAddresses.IMonStoreAddress where TPrototype : Briretec.Mos.Core.StoreAddresses.IMonStoreAddressPrototype
	{
		/// <summary>
		/// <para><i>en:</i> Gets the display text.</para>
		/// <para><i>de:</i> Ruft den Anzeigetext ab.</para>
		/// </summary>
		/// <value>
		/// <para><i>en:</i> The display text.</para>
		/// <para><i>de:</i> Der Anzeigetext.</para>
		/// </value>
		public abstract string DisplayText { get; }

		/// <summary>
		/// <para><i>en:</i> Gets the sorting string.</para>
		/// <para><i>de:</i> Ruft die Sortierung Zeichenfolge ab.</para>
		/// </summary>
		/// <value>
		/// <para><i>en:</i> The sorting string.</para>
		/// <para><i>de:</i> Die Sortierung Zeichenfolge.</para>
		/// </value>
		public abstract string SortingString { get; }

		/// <summary>
		/// <para><i>en:</i> Initializes a new instance of the <see cref="MonStoreAddress" />.</para>
		/// <para><i>de:</i> Initialisiert eine neue instance <see cref="MonStoreAddress" /></para>
		/// </summary>
		/// <param name="context">
		/// <para><i>en:</i> The context.</para>
		/// <para><i>de:</i> Der Kontext.</para>
		/// </param>
		/// <param name="options">
		/// <para><i>en:</i> The options.</para>
		/// <para><i>de:</i> Die Optionen</para>
		/// </param>
		protected MonStoreAddress(IMonContext context, MonInstanceOptions options) : base(context, options)
		{
		}

		/// <summary>
		/// <para><i>en:</i> Initializes a new instance of the <see cref="MonStoreAddress" />.</para>
		/// <para><i>de:</i> Initialisiert eine neue instance <see cref="MonStoreAddress" /></para>
		/// </summary>
		/// <param name="stamp">
		/// <para><i>en:</i> The deserialization stamp.</para>
		/// <para><i>de:</i> Der deserialisierungs stempel.</para>
		/// </param>
		protected MonStoreAddress(MonObjectStamp stamp) : base(stamp)
		{
		}

		#region Overrides of MonRuntimeAwareObject<MonStoreAddress,MonStoreAddressPrototype>

		/// <summary>
		/// <para><i>en:</i> Gets the run time instance implementation.</para>
		/// <para><i>de:</i> Ruft die Laufzeit instanz Implementierung ab.</para>
		/// </summary>
		/// <returns>
		/// <para><i>en:</i> A runtime instance of type <see cref="MonRuntimeStoreAddress" /></para>
		/// <para><i>de:</i> Eine Laufzeit Instanz vom Typ <see cref="MonRuntimeStoreAddress" /></para>
		/// </returns>
		[DeferToStoreAddressRuntimeLocking]
		protected override Briretec.Mos.Core.StoreAddresses.Runtime.MonRuntimeStoreAddress GetRuntimeInstanceImpl()
		{
			// Each call builds a fresh runtime wrapper around this address; the wrapper only keeps
			// a reference to its creator and its run and dead steps do nothing, so an address
			// carries no runtime state of its own. The aspect attribute places the call under the
			// store address runtime locking.
			return new Briretec.Mos.Core.StoreAddresses.Runtime.MonRuntimeStoreAddress(this);
		}

		#endregion

		#region Implementation of MonTrackingObject<MonSingleId,BaseAddress>

		/// <summary>
		/// <para><i>en:</i> Raises the <see cref="DisplayText"/> has changed message.</para>
		/// <para><i>de:</i> Löst die <see cref="DisplayText"/> Änderung Nachricht aus.</para>
		/// </summary>
		public void RaiseDisplayText()
		{
			((IMonTrackingHelper)this).RaiseNotifyPropertyChanged(new PropertyChangedEventArgs(nameof(DisplayText)));
		}

		#endregion

		#region Implementation of IComparable

		/// <summary>
		/// <para><i>en:</i> Compares the current instance with another object of the same type and returns an integer that indicates whether the current instance precedes, follows, or occurs in the same position in the sort order as the other object.</para>
		/// <para><i>de:</i> Vergleicht die aktuelle Instanz mit einem anderen Objekt deselben Typs und gibt eine Ganzzahl zurück, die angibt, ob die aktuelle Instanz in der Sortierreihenfolge vorangeht, folgt oder an derselben Position auftritt wie das andere Objekt.</para>
		/// </summary>
		/// <param name="obj">
		/// <para><i>en:</i> An object to compare with this instance.</para>
		/// <para><i>de:</i> Ein Objekt, das mit dieser Instanz verglichen werden soll.</para>
		/// </param>
		/// <returns>
		/// <para><i>en:</i> A value that indicates the relative order of the objects being compared. The return value has the following meanings:</para>
		/// <para><i>de:</i> Ein Wert, der die relative Reihenfolge der verglichenen Objekte angibt. Der Rückgabewert hat folgende Bedeutung: </para>
		/// </returns>
		public int CompareTo(object obj)
		{
			// An object that is not an IMonStoreAddress becomes null through the "as" cast and so
			// sorts before this instance (result 1) instead of throwing, which keeps mixed lists
			// sortable.
			return CompareTo(obj as IMonStoreAddress);
		}

		/// <summary>
		/// <para><i>en:</i> Compares the current instance with another object of the same type and returns an integer that indicates whether the current instance precedes, follows, or occurs in the same position in the sort order as the other object.</para>
		/// <para><i>de:</i> Vergleicht die aktuelle Instanz mit einem anderen Objekt deselben Typs und gibt eine Ganzzahl zurück, die angibt, ob die aktuelle Instanz in der Sortierreihenfolge vorangeht, folgt oder an derselben Position auftritt wie das andere Objekt.</para>
		/// </summary>
		/// <param name="other">
		/// <para><i>en:</i> An object to compare with this instance.</para>
		/// <para><i>de:</i> Ein Objekt, das mit dieser Instanz verglichen werden soll.</para>
		/// </param>
		/// <returns>
		/// <para><i>en:</i> A value that indicates the relative order of the objects being compared. The return value has the following meanings:</para>
		/// <para><i>de:</i> Ein Wert, der die relative Reihenfolge der verglichenen Objekte angibt. Der Rückgabewert hat folgende Bedeutung: </para>
		/// </returns>
		public virtual int CompareTo(IMonStoreAddress other)
		{
			// A null address always sorts first: this instance compares greater than null.
			if (other == null)
				return 1;

			// Ordering depends only on SortingString, compared ordinal, so the result is case
			// sensitive and culture independent: "B" sorts before "a" because 0x42 is less than
			// 0x61. Two addresses with equal sorting strings compare as 0 even when their display
			// texts differ.
			return String.Compare(SortingString, other.SortingString, StringComparison.Ordinal);
		}
		#endregion
	}
}
