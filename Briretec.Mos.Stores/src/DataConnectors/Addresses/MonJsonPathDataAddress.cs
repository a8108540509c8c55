/*
 * Defines the JSON-path kind of REST data address and its prototype. The address reports JPath as
 * its path kind and can snapshot itself into a prototype through GetKnownPrototype. The prototype
 * holds the four paths through its generic base and can rebuild an address for a tag. It can also
 * be restored by Json.NET through its attributed constructor.
 */
using PostSharp.Patterns.Model;
using PostSharp.Aspects;
using Briretec.Mos.Core;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Tags.Runtime;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Tags;
using Briretec.Common.Utils;
using Newtonsoft.Json;

namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    [MonInherited]
    [TrackingConstructionAdvice]
    public class MonJsonPathDataAddress : MonPathDataAddress<MonJsonPathDataAddressPrototype>
    {
        public override MonJsonPathDataAddressPrototype GetKnownPrototype(MonPrototypeSettings settings)
            => new MonJsonPathDataAddressPrototype(this, settings);

        /// <summary>
        /// This is sealed so JSON addresses and their subclasses always report JPath. It must agree
        /// with the prototype's PathType, because prototype equality and hashing include that
        /// value.
        /// </summary>
        public sealed override MonPathAddressType PathType => MonPathAddressType.JPath;

        public MonJsonPathDataAddress(IMonContext context, MonDataType dataType, MonInstanceOptions options)
            : base(context, dataType, options)
        { }

        public MonJsonPathDataAddress(MonObjectStamp stamp, MonDataType dataType)
            : base(stamp, dataType)
        { }
    }

    [MonInherited]
    [MonKnown(typeof(MonJsonPathDataAddress))]
    public class MonJsonPathDataAddressPrototype : MonPathDataAddressPrototype<MonJsonPathDataAddress>
    {
        internal MonJsonPathDataAddressPrototype(MonJsonPathDataAddress original, MonPrototypeSettings settings)
            : base(original, settings)
        { }
        
        /// <summary>
        /// Json.NET calls this constructor when deserializing. The path properties are not set
        /// here; they are assigned afterwards from their own JSON members through the public
        /// setters.
        /// </summary>
        [JsonConstructor]
        public MonJsonPathDataAddressPrototype(IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings, MonDataType dataType)
            : base(childPrototypes, settings, dataType)
        { }
        
        /// <summary>
        /// The address is created with the shared default data type and then attached to the owner
        /// with this prototype's DataType. The paths are not set here; the generic base's Fill
        /// copies them onto the address.
        /// </summary>
        protected override MonJsonPathDataAddress CreateObject(MonTag owner, MonSingleId newId, MonInstanceOptions options)
        {
            var addr = new MonJsonPathDataAddress(owner.Context, MonAbstractSetAddress<MonPostgresColumnarAddressPrototype>.DefaultDataType, options);
            owner.SetDataAddressCore(addr, DataType);
            return addr;
        }
        
        public sealed override MonPathAddressType PathType => MonPathAddressType.JPath;
    }
}
