using Briretec.Mos.Core.DataTypes;
using System;
using Briretec.Mos.Core;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Devices.Properties;


namespace Briretec.Mos.Devices.S7.Addresses
{
    public class MonS7InputAddress : MonS7DataAddress
    {
        /// <summary>
        /// Creates the address in the given context; the prototype then sets the values it carries.
        /// </summary>
        internal MonS7InputAddress(IMonContext context, MonInstanceOptions options)
            : base(context, options)
        {
        }

        /// <summary>
        /// Restores the address from its stored stamp and data type.
        /// </summary>
        private MonS7InputAddress(MonObjectStamp stamp, MonDataType dataType)
            : base(stamp, dataType)
        {
        }

        /// <summary>
        /// An input address has no child items, so any child change notification throws.
        /// </summary>
        protected override void ChildItemsChangedCoreHandler(object sender, IMonCollectionChangedArgs<IMonTrackingObject> args)
        {
            throw new NotSupportedException();
        }

        public override MonS7DataAddressPrototype GetKnownPrototype(MonPrototypeSettings settings)
        {
            return new MonS7InputAddressPrototype(this, settings);
        }

        public override bool IsReadOnly
        {
            get { return false; }
        }
    }
}
