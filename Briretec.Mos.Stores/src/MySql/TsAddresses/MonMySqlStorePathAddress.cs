using Briretec.Mos.Core;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Stores.Common.Addresses;

namespace Briretec.Mos.Stores.MySql.TsAddresses
{
	/// <summary>
	/// A MySql path address
	/// </summary>
    public sealed class MonMySqlStorePathAddress : MonTimeSeriesDbStorePathAddress<MonMySqlStorePathAddressPrototype>, IMonMySqlStoreAddress
	{
        /// <summary>
        /// Gets the known prototype of this instance.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <returns>The prototype.</returns>
        public override MonMySqlStorePathAddressPrototype GetKnownPrototype( MonPrototypeSettings settings )
        {
            // Each call makes a new prototype from this address, so prototypes handed out are not
            // shared between callers.
            return new MonMySqlStorePathAddressPrototype( this, settings );
        }

		#region Constructors		
		/// <summary>
		/// Initializes a new instance of the <see cref="MonMySqlStorePathAddress"/> class.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <param name="options">The options to use when setting up the object</param>
		public MonMySqlStorePathAddress( IMonContext context, MonInstanceOptions options )
			: base( context, options )
		{
			// Runs after the base constructor has finished, so the work it triggers sees a fully
			// built path address.
			this.OnInstanceConstructed();
		}


		/// <summary>
		/// Initializes a new instance of the <see cref="MonMySqlStorePathAddress"/> class.
		/// </summary>
		/// <param name="stamp">The stamp.</param>
		protected MonMySqlStorePathAddress( MonObjectStamp stamp )
			: base( stamp )
		{
			// The stamp path also needs this call so addresses rebuilt from a stamp are set up
			// like newly created ones.
			this.OnInstanceConstructed();
		}
		#endregion
	}
}
