/*
 * Base for time-series store addresses that hold no data of their own and only mark a hash-based
 * location. Every instance shows the same "{Hash}" text and sorts by its runtime type name. Any
 * other address of exactly the same type compares as equal. Child collections are not supported,
 * so a change notification on them throws NotSupportedException.
 */
using System;
using Briretec.Mos.Core;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.StoreAddresses;
using Briretec.Mos.Core.TimeSeries;

namespace Briretec.Mos.Stores.Common.Addresses
{
	public abstract class MonTimeSeriesDbHashAddress<TPrototype>
		: MonTimeSeriesDbStoreAddress<TPrototype>,
		  IMonTimeSeriesDbStoreHashAddress
		where TPrototype : IMonTimeSeriesDbStoreHashAddressPrototype
    {
        #region .  Construction .
        protected MonTimeSeriesDbHashAddress(IMonContext context, MonInstanceOptions options)
            : base(context, options)
        {
            // Empty
        }

        protected MonTimeSeriesDbHashAddress(MonObjectStamp stamp)
            : base(stamp)
        {
            // Empty
        }
        #endregion

        #region .  Overridden memebers .
        protected override void ChildItemsChangedCoreHandler(object sender, IMonCollectionChangedArgs<IMonTrackingObject> args)
        {
            // @formatter:off
			throw new NotSupportedException();
			// @formatter:on
        }

        public override string DisplayText
        {
            get { return "{Hash}"; }
        }

        /// <summary>
        /// Two addresses of the same concrete type compare as 0 whatever their state; another type,
        /// or null, goes to the base comparison instead.
        /// </summary>
        public override int CompareTo(IMonStoreAddress other)
        {
            // @formatter:off
			if (other?.GetType () == GetType ())
			{
				return 0;
			}
			return base.CompareTo (other);
			// @formatter:on
        }

        public override string SortingString
        {
            get { return GetType().Name; }
        }
        #endregion
    }
}
