/*
 * Configuration-side value converters and their single-slot container. MonValueConverter is the
 * model object that owns a runtime converter and a prototype. It decides which source data types
 * it accepts and exposes a display text, and it can announce that this text has changed.
 * MonValueConverterContainer holds one such converter for an owner.
 */
using System.ComponentModel;

using Briretec.Mos.Core.DataModel.Buffer;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.References;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Transactions;

namespace Briretec.Mos.Core.Converters
{
    /// <summary>
    /// Model object with a single fixed id, owned by an IMonValueConverterOwner and paired with a
    /// runtime converter and a prototype type.
    /// </summary>
    public abstract class MonValueConverter<TRTObject, TPrototype> : MonSingleIdObject<
        IMonValueConverterOwner, TRTObject, TPrototype>, IMonValueConverter
        where TRTObject : IMonRuntimeValueConverter
        where TPrototype : IMonValueConverterPrototype
    {
        protected MonValueConverter([NotNull] IMonContext context, MonInstanceOptions options)
            : base(context, options)
        {
        }

        protected MonValueConverter(MonObjectStamp stamp) : base(stamp)
        {
        }

        /// <summary>
        /// Lets callers reject a converter for a source data type before it is attached.
        /// </summary>
        public abstract bool CanConvertDataType(DataTypes.MonDataType dataType);

        public abstract string DisplayText { get; }

        /// <summary>
        /// DisplayText is abstract and computed, so nothing raises its change by itself; this
        /// pushes the notification through the tracking helper.
        /// </summary>
        public void RaiseDisplayText()
        {
            // nameof gives "DisplayText", the same name as this class's own property, so listeners
            // bound to either see the change.
            var args = new PropertyChangedEventArgs(nameof(IMonCommonValueConverter.DisplayText));

            ((IMonTrackingHelper)this).RaiseNotifyPropertyChanged(args);
        }
    }

    /// <summary>
    /// Holds the converter attached to an owner, keyed by MonSingleId, and passes the related
    /// property names to the base collection.
    /// </summary>
    public sealed class MonValueConverterContainer : MonFieldContainerCollection<
        MonSingleId, IMonValueConverter, IMonValueConverterOwner>
    {
        internal MonValueConverterContainer(
                IMonValueConverterOwner owner, IMonValueConverter value,
                string[] relatedProperties)
            : base(owner, value, relatedProperties)
        {
        }
    }
}
