using System;
using System.ComponentModel;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.DataAddress.Runtime;
using Briretec.Mos.Core.DataModel.Buffer;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Validation;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.DataAddress
{
    /// <summary>The <see cref="MonDataAddress{TDataAddressPrototype}"/> provides an abstract representation of a data address.</summary>
    public abstract class MonDataAddress<TDataAddressPrototype> : MonSingleIdObject<MonTag, MonRuntimeDataAddress, TDataAddressPrototype>, IMonDataAddress<IMonDataAddressBase> where TDataAddressPrototype : IMonDataAddressPrototype
    {
        /// <summary>
        /// Defines the short alias <see cref="MonDataAddress{TDataAddressPrototype}.DATA_TYPE_ALIAS"/> to show up in property mapping.
        /// </summary>
        public const string DATA_TYPE_ALIAS = "DT";

        /// <summary>Initializes a new instance of the <see cref="MonDataAddress{TDataAddressPrototype}"/> class.</summary>
        /// <param name="context">The context.</param>
        /// <param name="dataType">Type of the data.</param>
        /// <param name="options">The options.</param>
        protected MonDataAddress([NotNull] IMonContext context, MonDataType dataType, MonInstanceOptions options) : base(context, options)
        {
            // Assigning through the property runs the interceptor, which may reset the converter
            // of an already attached parent.
            DataType = dataType;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MonDataAddress{TDataAddressPrototype}" /> class with a unique
        /// Id and its settings.
        /// </summary>
        /// <param name="stamp">The stamp.</param>
        /// <param name="dataType">Type of the data.</param>
        [JsonConstructor]
        protected MonDataAddress(MonObjectStamp stamp, MonDataType dataType) : base(stamp)
        {
            DataType = dataType;
        }

        /// <summary>
        /// Interceptor that is fired before a property is before changed.
        /// </summary>
        /// <param name="args">Holds the original property name, the changing property name, original value and the new value to change to.</param>
        protected override void PropertyChangingInterceptor(MonPropertyChangingEventArgs args)
        {
            base.PropertyChangingInterceptor(args);
            // The data-type check runs only with no context or in the normal tracking mode, so a
            // replay (undo, redo or sync) leaves the parent's value converter as it is here.
            if (Context is null || Context.ChangeTracker.CurrentMode == MonChangeTrackerMode.Tracking)
            {
                if (args.PropertyName == nameof(DataType))
                {
                    // The converter is reset before the new data type is stored, and only when the
                    // owning tag has a converter that reports it cannot handle the new type; a
                    // missing parent or converter skips the reset.
                    if (Parent is { } && Parent.ValueConverter is { } && Parent.ValueConverter.CanConvertDataType((MonDataType) args.NewValue) == false)
                        Parent.ResetValueConverter();
                }
            }
        }

        /// <summary>
        /// Marked false, which excludes this flag from the caller access given to the data type
        /// property.
        /// </summary>
        [MonCallerAccess(false)]
        [DisplayName("Is Prohibited")]
        public bool IsProhibited {get  => _isProhibited; set => _isProhibited = value;}

        /// <summary>A property holding the data type, e.g. integers or doubles...</summary>
        /// <value>The type of the data.</value>
        [MonCallerAccess]
        [MonPermission(MonTagPermissions.UpdateTag)]
        [MonNotNullValidation(FieldName = "Data Type")]
        public virtual MonDataType DataType
        {
            get => _dataType;
            set => _dataType = value;
        }

        /// <summary>
        /// Links the field to the data type property, so the aspect settings treat changes to this
        /// field as changes to that property.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new string[]
            {nameof(DataType)})]
        private MonDataType _dataType;

        /// <summary>
        /// Links the field to the prohibition flag property in the same way.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new string[]
            {nameof(IsProhibited)})]
        private bool _isProhibited;

        public abstract string DisplayText { get; }

        /// <summary>
        /// Indicates whether the data address is read-only, i.e. it cannot be written to or this behaviour is restricted atm.
        /// </summary>
        public abstract bool IsReadOnly { get; }

        /// <summary>
        /// Indicates whether the data address supports historical reading.
        /// </summary>
        public abstract bool SupportedHistoryRead { get; }
        
        /// <summary>
        /// Returns the data address sort order.
        /// </summary>
        public abstract MonDataAddressSortOrder SortOrder { get; }
        
        /// <summary>
        /// Returns a new instance of <see cref="MonRuntimeDataAddress"/>.
        /// </summary>
        /// <returns>An instance of <see cref="MonRuntimeDataAddress"/>.</returns>
        protected override MonRuntimeDataAddress GetRuntimeInstanceImpl() => new MonRuntimeDataAddress(this);

        /// <summary>
        /// Compares data addresses.
        /// </summary>
        /// <param name="obj">The object to compare with.</param>
        public int CompareTo(object obj) => CompareTo(obj as IMonDataAddressBase);

        /// <summary>
        /// Compares the current data address with another.
        /// </summary>
        /// <param name="other">The other settings to compare with.</param>
        public virtual int CompareTo(IMonDataAddressBase other)
        {
            if (other == null)
            {
                // A null other address, or an object that is not an address in the untyped
                // overload, sorts before this one.
                return 1;
            }

            // Ordering depends only on the sort order, so two addresses with equal sort order
            // compare as 0 even when their data types or other settings differ.
            return SortOrder.CompareTo(other.SortOrder);
        }

        /// <summary>
        /// Refires the <see cref="INotifyPropertyChanged.PropertyChanged"/> event for the display text property.
        /// </summary>
        public void RaiseDisplayText()
        {
            // Display text has no backing field of its own, so subclasses call this when the
            // values it is derived from change.
            PropertyChangedEventArgs args = new PropertyChangedEventArgs(nameof(DisplayText));
            ((IMonTrackingHelper) this).RaiseNotifyPropertyChanged(args);
        }
        
        /// <summary>
        /// Disables the write-ability of the underlying item.
        /// </summary>
        public void SetProhibition(bool state)
        {
            // Writing the field directly leaves out whatever the property setter and its aspects
            // add, such as the caller-access check.
            _isProhibited = state;
        }
    }
}
