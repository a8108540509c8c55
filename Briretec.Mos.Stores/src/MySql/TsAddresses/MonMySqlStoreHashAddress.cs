using Briretec.Mos.Core;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Stores.Common.Addresses;

namespace Briretec.Mos.Stores.MySql.TsAddresses
{
	/// <summary>
	/// A MySql hash address
	/// </summary>
    public sealed class MonMySqlStoreHashAddress : MonTimeSeriesDbHashAddress<MonMySqlStoreHashAddressPrototype>, IMonMySqlStoreAddress
	{
        /// <summary>
        /// Gets the known prototype of this instance.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <returns>The prototype.</returns>
        public override MonMySqlStoreHashAddressPrototype GetKnownPrototype( MonPrototypeSettings settings )
        {
           // Each call makes a new prototype from this address, so prototypes handed out are not
           // shared between callers.
           return new MonMySqlStoreHashAddressPrototype( this, settings );
        }

		#region Constructors		
		/// <summary>
		/// Initializes a new instance of the <see cref="MonMySqlStoreHashAddress"/> class.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <param name="options">The options to use when setting up the object</param>
		public MonMySqlStoreHashAddress( IMonContext context, MonInstanceOptions options )
			: base( context, options )
		{
			// Runs after the base constructor has finished, so the work it triggers sees a fully
			// built hash address.
			this.OnInstanceConstructed();
		}


		/// <summary>
		/// Initializes a new instance of the <see cref="MonMySqlStoreHashAddress"/> class.
		/// </summary>
		/// <param name="stamp">The stamp.</param>
		protected MonMySqlStoreHashAddress( MonObjectStamp stamp )
			: base( stamp )
		{
			// The stamp path also needs this call so addresses rebuilt from a stamp are set up
			// like newly created ones.
			this.OnInstanceConstructed();
		}
		#endregion
	}
}
