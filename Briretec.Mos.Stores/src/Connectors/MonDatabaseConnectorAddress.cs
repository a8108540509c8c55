using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Validation;

namespace Briretec.Mos.Stores.Connectors
{
    /// <summary>
    /// Base of the data addresses of database connectors: the field that holds the value and the
    /// tag pairs that name the series, each pair a child object of the address.
    /// </summary>
    public abstract class MonDatabaseConnectorAddress<TPrototype, TTuple> : MonDataAddress<TPrototype>, IMonDatabaseConnectorAddress,
        IMonHierarchicalNodeInternal<MonUidId, IMonDatabaseConnectorTagAddressTuple>, IMonHierarchicalNode<IMonDatabaseConnectorTagAddressTuple>
        where TPrototype : IMonDatabaseConnectorAddressPrototype
        where TTuple : IMonDatabaseConnectorTagAddressTuple
    {
        public const string DEFAULT_FIELD_KEY = "v";
        public const string FIELD_KEY_DISPLAY_NAME = "Field key";
        public const string FIELD_KEY_ILLEGAL_CHARACTERS = "%!@#$%^&*?/><,:;'\\|}]{[~`+=.";

        private readonly MonDatabaseConnectorAddressTupleCollection _tuples;

        [MonAspectSettings(RelatedProperties = new[] { nameof(FieldKey) })]
        private string _fieldKey = DEFAULT_FIELD_KEY;

        protected MonDatabaseConnectorAddress(IMonContext context, MonDataType dataType, MonInstanceOptions options)
            : base(context, dataType, options)
        {
            _tuples = new MonDatabaseConnectorAddressTupleCollection(this, Array.Empty<IMonDatabaseConnectorTagAddressTuple>());
        }

        protected MonDatabaseConnectorAddress(MonObjectStamp stamp, MonDataType dataType, TTuple[] tuples)
            : base(stamp, dataType)
        {
            _tuples = new MonDatabaseConnectorAddressTupleCollection(this,
                tuples?.Cast<IMonDatabaseConnectorTagAddressTuple>() ?? Array.Empty<IMonDatabaseConnectorTagAddressTuple>());
        }

        /// <summary>
        /// Makes a tuple of the kind of this address.
        /// </summary>
        protected abstract TTuple GetTupleInstance(IMonContext context, MonUidId id, MonInstanceOptions options);

        /// <summary>
        /// The field of the series that holds the value of the tag.
        /// </summary>
        [MonCallerAccess]
        [MonPermission(MonTagPermissions.UpdateTag)]
        [DisplayName(FIELD_KEY_DISPLAY_NAME)]
        [MonIllegalCharactersValidation(FieldName = FIELD_KEY_DISPLAY_NAME, IllegalCharacters = FIELD_KEY_ILLEGAL_CHARACTERS)]
        [MonNotBeginOrEndWithSpaceValidation(FieldName = FIELD_KEY_DISPLAY_NAME)]
        [MonBlankValidation(FieldName = FIELD_KEY_DISPLAY_NAME)]
        public string FieldKey
        {
            get => _fieldKey;
            set => _fieldKey = value;
        }

        /// <summary>
        /// The tag pairs that name the series, as they are listed.
        /// </summary>
        [MonChildContainer]
        public IMonDatabaseConnectorTagAddressTuple[] Tuples
        {
            get
            {
                lock (Context.SyncRoot)
                    return _tuples.ToArray();
            }
        }

        public IMonCommonDatabaseConnectorTagAddressTuple[] GetTagAddressTuple()
        {
            return _tuples.Cast<IMonCommonDatabaseConnectorTagAddressTuple>().ToArray();
        }

        /// <summary>
        /// Makes a tuple and adds it to this address.
        /// </summary>
        internal TTuple AddTupleInternal(MonUidId id, MonInstanceOptions options)
        {
            var tuple = GetTupleInstance(Context, id, options);
            _tuples.AddItem(tuple);
            return tuple;
        }

        protected override void FillChildItems(List<IMonTrackingObject> items)
        {
            base.FillChildItems(items);
            // Called from the base constructor as well, before the collection is made.
            if (_tuples != null)
                items.AddRange(_tuples);
        }

        protected override void ChildItemsChangedCoreHandler(object sender, IMonCollectionChangedArgs<IMonTrackingObject> args)
        {
            if (ReferenceEquals(sender, _tuples))
                TuplesChanged?.Invoke(this, (IMonCollectionChangedArgs<IMonDatabaseConnectorTagAddressTuple>)args);
        }

        private event EventHandler<IMonCollectionChangedArgs<IMonDatabaseConnectorTagAddressTuple>> TuplesChanged;

        event EventHandler<IMonCollectionChangedArgs<IMonDatabaseConnectorTagAddressTuple>> IMonHierarchicalNode<IMonDatabaseConnectorTagAddressTuple>.ChildItemsChanged
        {
            add => TuplesChanged += value;
            remove => TuplesChanged -= value;
        }

        IMonObjectCollection<MonUidId, IMonDatabaseConnectorTagAddressTuple> IMonHierarchicalNodeInternal<MonUidId, IMonDatabaseConnectorTagAddressTuple>.Collection => _tuples;
    }
}
