/*
 * Holds a snapshot of a divide converter's settings, built either by copying an existing converter
 * or by JSON deserialization. It recreates a converter through its owner and copies the divider
 * onto it.
 */
using System;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.Converters.Divider
{
    public class MonDivideValueConverterPrototype : MonValueConverterPrototype<MonDivideValueConverter>, IMonCommonDivideValueConverter
    {
        /// <summary>
        /// Starts at DEFAULT_DIVIDER, so a JSON payload without the "D" key still divides by that
        /// default.
        /// </summary>
        private double _divider = MonDivideValueConverter.DEFAULT_DIVIDER;

        internal MonDivideValueConverterPrototype([NotNull] MonDivideValueConverter original, MonPrototypeSettings settings)
            : base(original, settings)
        {
            // Assigns through the property, so change notifications fire during construction.
            Divider = original.Divider;
        }

        [JsonConstructor]
        public MonDivideValueConverterPrototype(MonPrototypeSettings settings)
            : base(Array.Empty<IMonObjectPrototype>(), settings)
        {
        }

        protected override MonDivideValueConverter CreateObject(IMonValueConverterOwner owner, MonSingleId newId, MonInstanceOptions options)
        {
            return ((IMonValueConverterOwnerInternal) owner).SetValueConverterInternal<MonDivideValueConverter>(options);
        }

        protected override void Fill(MonDivideValueConverter newObject)
        {
            base.Fill(newObject);
            newObject.Divider = Divider;
        }

        public override string DisplayText
        {
            get { return MonDivideValueConverter.GetDisplayText(this); }
        }

        /// <summary>
        /// Serialized under the short key "D", the same text as
        /// MonDivideValueConverter.DIVIDER_ALIAS.
        /// </summary>
        [JsonProperty("D")]
        public double Divider
        {
            get { return _divider; }
            set
            {
                _divider = value;
                RaisePropertyChanged();
                // Also announces DisplayText, because GetDisplayText reads Divider.
                RaisePropertyChanged(nameof(DisplayText));
            }
        }
    }
}
