/*
 * Design-time logical NOT converter that accepts only MonBooleanDataType and displays the fixed
 * marker "NOT". Its runtime form is a MonRuntimeLogicalNotValueConverter and its prototype a
 * MonLogicalNotValueConverterPrototype. Both this class and the prototype take their display text
 * from GetDisplayText, so they always show the same marker.
 */
using System;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Runtime;

namespace Briretec.Mos.Core.Converters.BooleanInversion
{
    public sealed class MonLogicalNotValueConverter : MonValueConverter<MonRuntimeLogicalNotValueConverter, MonLogicalNotValueConverterPrototype>, IMonCommonLogicalNotValueConverter
    {
        public const string CONVERTER_DISPLAY_MARKER = "NOT";

        /// <summary>
        /// This converter handles no child item changes, so any such notification throws
        /// NotSupportedException.
        /// </summary>
        protected override void ChildItemsChangedCoreHandler(object sender, IMonCollectionChangedArgs<IMonTrackingObject> args)
        {
            throw new NotSupportedException();
        }

        public override MonLogicalNotValueConverterPrototype GetKnownPrototype(MonPrototypeSettings settings)
        {
            return new MonLogicalNotValueConverterPrototype(this, settings);
        }

        public override bool CanConvertDataType(MonDataType dataType)
        {
            // Only the boolean data type qualifies, so the converter is offered only where a
            // source holds booleans.
            return dataType is MonBooleanDataType;
        }

        public override string DisplayText
        {
            get { return GetDisplayText(this); }
        }

        /// <summary>
        /// Ignores its argument and always returns the marker, and it is static so the prototype
        /// can call it with itself.
        /// </summary>
        internal static string GetDisplayText(IMonCommonLogicalNotValueConverter conv)
        {
            return CONVERTER_DISPLAY_MARKER;
        }

        /// <summary>
        /// Each call builds a new runtime converter bound to this design-time object.
        /// </summary>
        protected override MonRuntimeLogicalNotValueConverter GetRuntimeInstanceImpl()
        {
            return new MonRuntimeLogicalNotValueConverter(this);
        }

        protected MonLogicalNotValueConverter(IMonContext context, MonInstanceOptions options)
            : base(context, options)
        {
        }

        protected MonLogicalNotValueConverter(MonObjectStamp stamp)
            : base(stamp)
        {
        }
    }
}
