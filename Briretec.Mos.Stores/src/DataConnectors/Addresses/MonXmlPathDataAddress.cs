/*
 * Defines the XML-path kind of REST data address and its prototype. The address reports XPath and
 * snapshots itself through GetKnownPrototype. The prototype takes its paths from the generic base
 * and can rebuild an address for a tag. The path handling matches the JSON kind, so the two differ
 * only by path type in equality and hashing.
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
    public class MonXmlPathDataAddress : MonPathDataAddress<MonXmlPathDataAddressPrototype>
    {
        public override MonXmlPathDataAddressPrototype GetKnownPrototype(MonPrototypeSettings settings)
            => new MonXmlPathDataAddressPrototype(this, settings);
        
        /// <summary>
        /// This is sealed so XML addresses always report XPath. It has to match the prototype's
        /// PathType, which prototype equality compares.
        /// </summary>
        public sealed override MonPathAddressType PathType => MonPathAddressType.XPath;

        public MonXmlPathDataAddress(IMonContext context, MonDataType dataType, MonInstanceOptions options)
            : base(context, dataType, options)
        { }

        public MonXmlPathDataAddress(MonObjectStamp stamp, MonDataType dataType)
            : base(stamp, dataType)
        { }
    }

    [MonInherited]
    [MonKnown(typeof(MonXmlPathDataAddress))]
    public class MonXmlPathDataAddressPrototype : MonPathDataAddressPrototype<MonXmlPathDataAddress>
    {
        internal MonXmlPathDataAddressPrototype(MonXmlPathDataAddress original, MonPrototypeSettings settings)
            : base(original, settings)
        { }
        
        public MonXmlPathDataAddressPrototype(IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings, MonDataType dataType)
            : base(childPrototypes, settings, dataType)
        { }

        /// <summary>
        /// The address is built with the shared default data type and then attached to the owner
        /// with this prototype's DataType. The paths are applied separately by the base Fill.
        /// </summary>
        protected override MonXmlPathDataAddress CreateObject(MonTag owner, MonSingleId newId, MonInstanceOptions options)
        {
            var addr = new MonXmlPathDataAddress(owner.Context, MonAbstractSetAddress<MonPostgresColumnarAddressPrototype>.DefaultDataType, options);
            owner.SetDataAddressCore(addr, DataType);
            return addr;
        }

        public sealed override MonPathAddressType PathType => MonPathAddressType.XPath;
    }
}
