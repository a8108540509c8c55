using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Runtime.History;
using Briretec.Mos.Core.StoreAddresses.Runtime;
using Briretec.Mos.Core.Utils;
using Briretec.Common.Utils;

namespace Briretec.Mos.Core.StoreAddresses
{
	/// <summary>
	/// <para><i>en:</i> Represents a base store address.</para>
	/// <para><i>de:</i> Stellt eine basis Speicheradresse dar.</para>
	/// </summary>
	public abstract class MonStoreAddressPrototype<TObject> : MonObjectPrototype<Briretec.Mos.Core.TimeSeries.MonTimeSeries, TObject, MonSingleId>, Briretec.Mos.Core.StoreAddresses.IMonStoreAddressPrototype where TObject : Briretec.Mos.Core.StoreAddresses.IMonStoreAddress
	{
		#region Constructors

		/// <summary>
		/// <para><i>en:</i> Initializes a new instance of the <see cref="MonStoreAddressPrototype{TObject}" />.</para>
		/// <para><i>de:</i> Initialisiert eine neue instance <see cref="MonStoreAddressPrototype{TObject}" /></para>
		/// </summary>
		/// <param name="original">
		/// <para><i>en:</i> The original instance.</para>
		/// <para><i>de:</i> Die ursprüngliche instance.</para>
		/// </param>
		/// <param name="settings">
		/// <para><i>en:</i> The prototype settings.</para>
		/// <para><i>de:</i> Die Prototyp Einstellungen.</para>
		/// </param>
		protected MonStoreAddressPrototype(TObject original, MonPrototypeSettings settings) : base(original, settings)
		{
		}

		/// <summary>
		/// <para><i>en:</i> Initializes a new instance of the <see cref="MonStoreAddressPrototype{TObject}" />.</para>
		/// <para><i>de:</i> Initialisiert eine neue instance <see cref="MonStoreAddressPrototype{TObject}" /></para>
		/// </summary>
		/// <param name="childPrototypes">
		/// <para><i>en:</i> The child prototypes.</para>
		/// <para><i>de:</i> Die kind-prototypen.</para>
		/// </param>
		/// <param name="settings">
		/// <para><i>en:</i> the prototype settings.</para>
		/// <para><i>de:</i> Der prototyp Einstellungen.</para>
		/// </param>
		protected MonStoreAddressPrototype(IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings) : base(MonSingleId.Id, childPrototypes, settings)
		{
		}

		#endregion

		#region Privates

		/// <summary>
		/// Derived prototypes add the values that take part in the hash to the list. Adding nothing
		/// gives every prototype of that type the same hash. Keep the values in line with those
		/// tested in EqualsCore so that equal prototypes hash alike.
		/// </summary>
		protected virtual void GetHashCodeCore(IList<object> objects)
		{
		}

		/// <summary>
		/// Derived prototypes decide equality through the trigger. Equals returns its Value, which
		/// starts out false, so a type that does not override this never counts as equal to
		/// anything, not even to itself.
		/// </summary>
		protected virtual void EqualsCore(IMonStoreAddressPrototype prot, MonImmutableFalse trigger)
		{
		}
		#endregion

        #region Implementation of INotifyPropertyChanged

        /// <summary>
        /// <para><i>en:</i> An event that any observer may implement and which will be raised whenever a new property value has been assigned to any property of this instance.</para>
        /// <para><i>de:</i> Ein Ereignis, das jederzeit experte implementieren kann und immer wenn ein neuer eigenschaft Wert wurde jeglichen eigenschaft dieser Instanz zugewiesen erhöht wird.</para>
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// <para><i>en:</i> Use this method to raise the <see cref="PropertyChanged"/> event.</para>
        /// <para><i>de:</i> Verwenden Sie diese Methode um das <see cref="PropertyChanged"/> Ereignis.</para>
        /// </summary>
        /// <param name="propertyName">
        /// <para><i>en:</i> The name of the updated property.</para>
        /// <para><i>de:</i> Der name der aktuallisierten eigenschaft.</para>
        /// </param>
        [NotifyPropertyChangedInvocator]
        protected virtual void RaisenPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The handler is read once by the null-conditional call, so a subscriber removed
            // between the check and the invoke does not cause a null reference.
            this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region Implementation of System.Object

        /// <summary>
        /// <para><i>en:</i> Determines whether the specified object is equal to the current object.</para>
        /// <para><i>de:</i> Bestimmt, ob das angegebene Objekt dem aktuellen Objekt entspricht.</para>
        /// </summary>
        /// <returns>
        /// <para><i>en:</i> true if the specified object  is equal to the current object; otherwise, false.</para>
        /// <para><i>de:</i> true, wenn das angegebene Objekt dem aktuellen Objekt entspricht, andernfalls false.</para>
        /// </returns>
        /// <param name="obj">
        /// <para><i>en:</i> The object to compare with the current object. </para>
        /// <para><i>de:</i> Das Objekt, das mit dem aktuellen Objekt verglichen werden soll. </para>
        /// </param>
        public override bool Equals(object obj)
        {
	        // Any object that is not a store address prototype, and null, is unequal.
	        var prot = obj as IMonStoreAddressPrototype;
	        if (prot == null)
		        return false;

	        // A new trigger is made for every comparison, so EqualsCore always starts from false
	        // and no result carries over from a previous call.
	        var tmp = new MonImmutableFalse();
	        EqualsCore(prot, tmp);
	        return tmp.Value;
        }

        /// <summary>
        /// <para><i>en:</i> Returns a hash code for this instance.</para>
        /// <para><i>de:</i> Liefert einen Hash-Code für diese Instanz.</para>
        /// </summary>
        /// <returns>
        /// <para><i>en:</i> A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. </para>
        /// <para><i>de:</i> Ein Hash-Code für diese Instanz, zur Verwendung in Hashalgorithmen und Datenstrukturen wie einer Hashtabelle geeignet. </para>
        /// </returns>
        public override int GetHashCode()
        {
	        // The list is filled only by GetHashCodeCore, and the hash is taken over its items in
	        // the order they were added.
	        var tmp = new List<object>();
	        GetHashCodeCore(tmp);
	        return BriretecUtils.GetCustomHashCode(tmp);
        }
        #endregion
	}
}
