/*
 * Abstract generic layer between MonSqlRequester and the concrete timestamped connectors. It
 * declares no members of its own. It forwards both constructor forms to the base and attaches the
 * TimeStampedSqlProperties metadata. Subclasses pick a runtime, an owning database channel, a
 * timestamped prototype and a connector address type within the constraints.
 */
#region Imports

using PostSharp.Patterns.Collections;
using MoreLinq;
using Briretec.Mos.Core;
using Briretec.Mos.Core.DataModel;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.SubDevice;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Stores.Common;
using Briretec.Mos.Stores.DataConnectors.Addresses;
using Newtonsoft.Json.Linq;
using Briretec.Mos.Stores.Metadata;

#endregion

namespace Briretec.Mos.Stores.DataConnectors
{
	/// <summary>
	/// The constraints require the owner to be an IMonDatabaseChannel and the prototype to be an
	/// IMonTimeStampedSqlPrototype.
	/// </summary>
	[MonObjectMetadata(typeof(MonConnectorMetadata), "TimeStampedSqlProperties")]
    public abstract class MonTimeStampedSql<TRuntime, TOwner, TPrototype, TAddress> : MonSqlRequester<TRuntime, TOwner, TPrototype, TAddress>, IMonTimeStampedSql where TRuntime : IMonRuntimeDeviceBase where TOwner: IMonDatabaseChannel where TPrototype : IMonTimeStampedSqlPrototype where TAddress: IMonConnectorAddress
    {
#region Constructor

        /// <summary>
        /// Constructs within a context from an id and instance options.
        /// </summary>
        protected MonTimeStampedSql(IMonContext context, MonTextId id, MonInstanceOptions options) : base(context, id, options)
        {
        }


		/// <summary>
		/// Constructs from an id, an object stamp and a sub-device array, with no context argument.
		/// </summary>
		protected MonTimeStampedSql(MonTextId id, MonObjectStamp stamp, IMonSubDevice[] subDevices) : base(id, stamp, subDevices)
		{
        }


#endregion
	}

}
