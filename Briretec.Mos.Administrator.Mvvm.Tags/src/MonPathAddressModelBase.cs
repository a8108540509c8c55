/*
 * Holds an editable copy of an XML or JSON path address, with a main path plus value, status and
 * timestamp paths. The constructor copies those four strings from a source prototype through the
 * validating setters, and each setter stores its value with ReactiveUI's RaiseAndSetIfChanged.
 * GetAddress works the other way: the subclass's PathType picks an XML or a JSON path prototype,
 * and the current paths, data type and qualifier are copied into it.
 */
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Stores.DataConnectors.Addresses;
using Briretec.Mos.Stores.Metadata;
using ReactiveUI;

namespace Briretec.Mos.Administrator.Mvvm.Tags.Addresses.Model
{
    /// <summary>
    ///   Address model for XML or JSON path address
    /// </summary>
    /// <typeparam name="TModel">Type of the source path address</typeparam>
    [MonObjectMetadata(typeof(MonConnectorMetadata), nameof(MonConnectorMetadata.PathAddressProperties), nameof(MonConnectorMetadata.PathAddressPropertiesOrder))]
    public abstract class MonPathAddressModelBase<TModel> : MonSpecificConnectorAddressModel, IMonCommonPathDataAddress where TModel : IMonCommonPathDataAddress
    {
        private string _path;
        private string _statusPath;
        private string _timestampPath;
        private string _valuePath;

        protected MonPathAddressModelBase(TModel source) : base(source)
        {
            if (source == null)
            {
                throw new System.ArgumentNullException(nameof(source));
            }

            // Assigning through the properties rather than the fields sends each value through
            // setter validation and raises a change notification; data type and qualifier are not
            // set here and are read from the base model later.
            this.Path = source.Path;
            ValuePath = source.ValuePath;
            StatusPath = source.StatusPath;
            TimestampPath = source.TimestampPath;
        }

        /// <summary>
        /// Decides which prototype class GetAddress creates; subclasses return a fixed value.
        /// </summary>
        public abstract MonPathAddressType PathType { get; }

        /// <summary>
        /// A new prototype is created on every call and filled with the current values, so later
        /// edits to this model do not change a prototype already returned.
        /// </summary>
        public override IMonConnectorAddressPrototype GetAddress()
        {
            IMonPathDataAddressPrototype address;
            switch (PathType)
            {
                case MonPathAddressType.XPath:
                    address = new MonXmlPathDataAddressPrototype(null, MonPrototypeSettings.Deep, DataType);
                    break;
                case MonPathAddressType.JPath:
                    address = new MonJsonPathDataAddressPrototype(null, MonPrototypeSettings.Deep, DataType);
                    break;
                default:
                    // Any PathType other than XPath or JPath has no prototype class here and
                    // throws.
                    throw new System.ArgumentOutOfRangeException();
            }

            address.Path = Path;
            address.ValuePath = ValuePath;
            address.StatusPath = StatusPath;
            address.TimestampPath = TimestampPath;
            address.DataType = DataType;
            address.Qualifier = Qualifier;
            return address;
        }

        /// <summary>
        ///   Path to the value
        /// </summary>
        [MonSetterValidationAspect]
        public string Path
        {
            get => _path;
            // The field change and the PropertyChanged event happen only inside the callback given
            // to MonSetterValidation.Set; RaiseAndSetIfChanged skips the event when the new string
            // equals the stored one.
            set => MonSetterValidation.Set(this, value, () => this.RaiseAndSetIfChanged(ref _path, value));
        }

        /// <summary>
        ///   Path to the value, can be relative to Path property.
        /// </summary>
        [MonSetterValidationAspect]
        public string ValuePath
        {
            get => _valuePath;
            set => MonSetterValidation.Set(this, value, () => this.RaiseAndSetIfChanged(ref _valuePath, value));
        }

        /// <summary>
        ///   Path to status code of the value, can be relative to Path property.
        /// </summary>
        [MonSetterValidationAspect]
        public string StatusPath
        {
            get => _statusPath;
            set => MonSetterValidation.Set(this, value, () => this.RaiseAndSetIfChanged(ref _statusPath, value));
        }

        /// <summary>
        ///   Path to timestamp of the value, can be relative to Path property.
        /// </summary>
        [MonSetterValidationAspect]
        public string TimestampPath
        {
            get => _timestampPath;
            set => MonSetterValidation.Set(this, value, () => this.RaiseAndSetIfChanged(ref _timestampPath, value));
        }
    }
}
