/*
 * Manages the series' optional value converter, held in a one-item container that is created on
 * first use. Every converter accepted through SetValueConverterCore must be able to convert to
 * Double, which is also the fixed converted type reported. A converter can be created three ways:
 * by type name with AsNew options, through the internal generic method with options chosen by the
 * caller, or by recreating it from a prototype under this series. Container changes are raised
 * through ConverterChanged.
 */
using System;
using System.ComponentModel;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Converters;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Utils;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.TimeSeries
{
    partial class MonTimeSeries
    {
        [MonChildContainer]
        [JsonProperty("VC")]
        [Category("General")]
        [DisplayName("Converter")]
        public IMonValueConverter ValueConverter => _converterContainer?.Get();

        [MonIgnoreMetadata]
        public MonDataType ConvertedDataType => MonDataType.Double;

        private void SetValueConverterCore([NotNull]IMonValueConverter converter)
        {
            if (converter == null)
            {
                throw new ArgumentNullException(nameof(converter));
            }

            // A converter that cannot handle Double is rejected before the container is changed,
            // so any earlier converter stays.
            if (converter.CanConvertDataType(MonDataType.Double) == false)
            {
                throw new ArgumentException(Resources.Error_MonTag_SpecifiedDataTypeIsNotSupported);
            }

            if (_converterContainer == null)
            {
                _converterContainer = new MonValueConverterContainer(
                    this,
                    null,
                    new[] { nameof(ValueConverter) });
            }
            _converterContainer.Set(converter);
        }

        /// <summary>
        /// The caller picks the instance options. The created object itself is returned, cast to T,
        /// instead of being read back from the container.
        /// </summary>
        T IMonValueConverterOwnerInternal.SetValueConverterInternal<T>(MonInstanceOptions options)
        {
            var converter = MonMosUtils.CreateInstanceHelper<IMonValueConverter>(
                MonReflectionUtils.GetShortQualifiedName(typeof(T)),
                new object[] { Context, options },
                out _);
            SetValueConverterCore(converter);
            return (T) converter;
        }

        [MonPermission(MonTimeSeriesPermissions.UpdateTimeSeries)]
        [MonCallerAccess]
        [DisplayName("Set value converter")]
        private IMonValueConverter SetValueConverterPrivate([NotNull] string typeName)
        {
            // Creates the converter from its type name with this context and AsNew options. The
            // extra out value is discarded.
            var converter = MonMosUtils.CreateInstanceHelper<IMonValueConverter>(
                typeName,
                new object[] { Context, MonInstanceOptions.AsNew() },
                out _);
            SetValueConverterCore(converter);
            // The result is read back from the container after the set.
            return ValueConverter;
        }

        public T SetValueConverter<T>() where T : IMonValueConverter
        {
            return (T)SetValueConverterPrivate(MonReflectionUtils.GetShortQualifiedName(typeof(T)));
        }

        [MonPermission(MonTimeSeriesPermissions.UpdateTimeSeries)]
        [MonCallerAccess]
        [DisplayName("Set value converter")]
        private IMonValueConverter SetValueConverterPrivate([NotNull] IMonValueConverterPrototype prototype)
        {
            if (prototype == null)
            {
                throw new ArgumentNullException(nameof(prototype));
            }

            // Recreates the converter as a prototyped child of this series under the single child
            // id, and casts the result.
            return (IMonValueConverter)((IMonObjectPrototypeInternal)prototype).Recreate(
                this,
                MonSingleId.Id,
                MonInstanceOptions.AsPrototyped());
        }

        public IMonValueConverter SetValueConverter([NotNull]IMonValueConverterPrototype prototype)
        {
            return SetValueConverterPrivate(prototype);
        }

        [MonPermission(MonTimeSeriesPermissions.UpdateTimeSeries)]
        [MonCallerAccess]
        [DisplayName("Reset value converter")]
        public void ResetValueConverter()
        {
            // Does nothing when no container was ever created.
            _converterContainer?.Reset();
        }

        /// <inheritdoc/>
        event EventHandler<IMonCollectionChangedArgs<IMonValueConverter>> IMonHierarchicalNode<IMonValueConverter>.ChildItemsChanged
        {
            add => ConverterChanged += value;
            remove => ConverterChanged -= value;
        }

        /// <inheritdoc/>
        IMonObjectCollection<MonSingleId, IMonValueConverter> IMonHierarchicalNodeInternal<MonSingleId, IMonValueConverter>.Collection => _converterContainer;

        /// <summary>
        /// Private backing event behind the explicit ChildItemsChanged above.
        /// </summary>
        private event EventHandler<IMonCollectionChangedArgs<IMonValueConverter>> ConverterChanged;

        /// <summary>
        /// Private and non-virtual, unlike RaiseStoreAddressChanged, so derived types cannot change
        /// how converter changes are raised.
        /// </summary>
        private void RaiseConverterChanged(IMonCollectionChangedArgs<IMonValueConverter> e)
        {
            ConverterChanged?.Invoke(this, e);
        }
    }
}
