/*
 * Defines three MS SQL kinds of time-series store address (custom, hash-based and path-based),
 * each paired with a prototype class. An address turns itself into a prototype through
 * GetKnownPrototype, which passes the address and the settings to the prototype's internal
 * constructor. A prototype turns back into an address through CreateObject. CreateObject builds
 * the address from the owning time series' context and the supplied options, hands it to that
 * owner, and then returns it. The JSON constructors rebuild a prototype from its serialized child
 * prototypes and settings.
 */
using System;
using Briretec.Mos.Core;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.TimeSeries;
using Briretec.Mos.Stores.Common.Addresses;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Briretec.Mos.Stores.MsSql.TsAddresses
{
    public sealed class MonMsSqlStoreCustomAddress : MonTimeSeriesDbStoreCustomAddress<MonMsSqlStoreCustomAddressPrototype>, IMonMsSqlStoreAddress
    {
        /// <summary>
        /// Builds the prototype from this live address by way of the internal constructor that
        /// takes the original. The hash and path addresses below do the same with their own
        /// prototype types.
        /// </summary>
        public override MonMsSqlStoreCustomAddressPrototype GetKnownPrototype(MonPrototypeSettings settings)
        {
            return new MonMsSqlStoreCustomAddressPrototype(this, settings);
        }

        /// <summary>
        /// Being internal, this constructor can be reached from the prototype's CreateObject in
        /// this assembly. That is the route by which each address in this file is created from a
        /// prototype.
        /// </summary>
        protected internal MonMsSqlStoreCustomAddress(IMonContext context, MonInstanceOptions options) : base(context, options)
        {
        }

        protected MonMsSqlStoreCustomAddress(MonObjectStamp stamp) : base(stamp)
        {
        }
    }

    /// <summary>
    /// A custom MS SQL store address
    /// </summary>
    public sealed class MonMsSqlStoreCustomAddressPrototype : MonTimeSeriesDbStoreCustomAddressPrototype<MonMsSqlStoreCustomAddress>, IMonMsSqlStoreAddressPrototype
    {
        /// <summary>
        /// Unlike the hash and path prototypes, this public constructor passes only the settings to
        /// its base and supplies no explicit empty child-prototype array.
        /// </summary>
        public MonMsSqlStoreCustomAddressPrototype(MonPrototypeSettings settings) 
            : base(settings)
        {
        }

        internal MonMsSqlStoreCustomAddressPrototype(MonMsSqlStoreCustomAddress original, MonPrototypeSettings settings)
            :base(original, settings)
        {
        }

        // NOTE: This part of the code is exclusively required for JSON deserialization. This must not be externally visible.
        [JsonConstructor]
        private MonMsSqlStoreCustomAddressPrototype(IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings)
            : base(childPrototypes, settings)
        {
        }

        protected override MonMsSqlStoreCustomAddress CreateObject(MonTimeSeries owner, MonSingleId newId, MonInstanceOptions options)
        {
            // The context is read from the owning time series, so a null owner would throw a
            // NullReferenceException here before any address exists.
            var a = new MonMsSqlStoreCustomAddress(owner.Context, options);
            // The address is handed to the owner through SetStoreAddressCore before it is
            // returned, so the caller receives an address the owner already holds. Each
            // CreateObject in this file follows this same create, attach, return order.
            owner.SetStoreAddressCore(a);

            return a;
        } // CreateObject
    }

    /// <summary>
    /// Address based on a hash of UID
    /// </summary>
    public sealed class MonMsSqlStoreHashAddress : MonTimeSeriesDbHashAddress<MonMsSqlStoreHashAddressPrototype>, IMonMsSqlStoreAddress
    {
        public override MonMsSqlStoreHashAddressPrototype GetKnownPrototype(MonPrototypeSettings settings)
        {
            return new MonMsSqlStoreHashAddressPrototype(this, settings);
        }

        protected internal MonMsSqlStoreHashAddress(IMonContext context, MonInstanceOptions options) : base(context, options)
        {
        }

        protected MonMsSqlStoreHashAddress(MonObjectStamp stamp) : base(stamp)
        {
        }
    }

    /// <summary>
    /// Implements hash address factory.
    /// </summary>
    public sealed class MonMsSqlStoreHashAddressPrototype : MonTimeSeriesDbHashAddressPrototype<MonMsSqlStoreHashAddress>, IMonMsSqlStoreAddressPrototype
    {
        /// <summary>
        /// Passes an empty child-prototype array to the same base constructor the JSON constructor
        /// uses. A prototype made in code therefore starts from the same state as one deserialized
        /// with no children.
        /// </summary>
        public MonMsSqlStoreHashAddressPrototype(MonPrototypeSettings settings) 
            : base(Array.Empty<IMonObjectPrototype>(), settings)
        {
        }

        internal MonMsSqlStoreHashAddressPrototype(MonMsSqlStoreHashAddress original, MonPrototypeSettings settings)
            :base(original, settings)
        {
        }

        // NOTE: This part of the code is exclusively required for JSON deserialization. This must not be externally visible.
        [JsonConstructor]
        private MonMsSqlStoreHashAddressPrototype(IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings)
            : base(childPrototypes, settings)
        {
        }

        protected override MonMsSqlStoreHashAddress CreateObject(MonTimeSeries owner, MonSingleId newId, MonInstanceOptions options)
        {
            // Mirrors the custom prototype: the address takes the owner's context and the given
            // options.
            var a = new MonMsSqlStoreHashAddress(owner.Context, options);
            // Attaches the hash address to the owner before returning it, in the same order as the
            // other prototypes.
            owner.SetStoreAddressCore(a);

            return a;
        } // CreateObject
    }

    /// <summary>
    /// Path-based address.
    /// </summary>
    public sealed class MonMsSqlStorePathAddress : MonTimeSeriesDbStorePathAddress<MonMsSqlStorePathAddressPrototype>, IMonMsSqlStoreAddress
    {
        public override MonMsSqlStorePathAddressPrototype GetKnownPrototype(MonPrototypeSettings settings)
        {
            return new MonMsSqlStorePathAddressPrototype(this, settings);
        }

        protected internal MonMsSqlStorePathAddress(IMonContext context, MonInstanceOptions options) : base(context, options)
        {
        }

        protected MonMsSqlStorePathAddress(MonObjectStamp stamp) : base(stamp)
        {
        }
    }

    /// <summary>
    /// Implements store address factory.
    /// </summary>
    public sealed class MonMsSqlStorePathAddressPrototype : MonTimeSeriesDbStorePathAddressPrototype<MonMsSqlStorePathAddress>, IMonMsSqlStoreAddressPrototype
    {
        /// <summary>
        /// As with the hash prototype, an empty child-prototype array goes to the base constructor
        /// that deserialization also reaches.
        /// </summary>
        public MonMsSqlStorePathAddressPrototype(MonPrototypeSettings settings)
            : base(Array.Empty<IMonObjectPrototype>(), settings)
        {
        }

        internal MonMsSqlStorePathAddressPrototype(MonMsSqlStorePathAddress original, MonPrototypeSettings settings)
            : base(original, settings)
        {
        }

        // NOTE: This part of the code is exclusively required for JSON deserialization. This must not be externally visible.
        [JsonConstructor]
        private MonMsSqlStorePathAddressPrototype(IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings)
            : base(childPrototypes, settings)
        {
        }

        protected override MonMsSqlStorePathAddress CreateObject(MonTimeSeries owner, MonSingleId newId, MonInstanceOptions options)
        {
            // Builds the path address from the owner's context and the given options.
            var a = new MonMsSqlStorePathAddress(owner.Context, options);
            // Registers the path address with its owner before handing it back to the caller.
            owner.SetStoreAddressCore(a);

            return a;
        } // CreateObject
    } // MonMsSqlStorePathAddressPrototype
} // Briretec.Mos.Stores.MsSql.TsAddresses
