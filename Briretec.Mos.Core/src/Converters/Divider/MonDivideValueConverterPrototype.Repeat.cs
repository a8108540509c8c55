/*
 * Holds a prototype snapshot of the divide converter. It copies Divider from an existing converter
 * or is filled by JSON, and later creates a new converter through the owner and copies Divider
 * back onto it.
 */
using System;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Analysis;

namespace Briretec.Mos.Core.Converters.Divider
{
    public sealed class MonDivideValueConverterPrototype : MonValueConverterPrototype<MonDivideValueConverter>,
        IMonCommonDivideValueConverter
	{
		internal MonDivideValueConverterPrototype (MonDivideValueConverter original, MonPrototypeSettings settings)
			: base(original, settings)
		{
			this.Divider = original.Divider;
		}

        [Newtonsoft.Json.JsonConstructor]
        public MonDivideValueConverterPrototype (MonPrototypeSettings settings)
			: base(Array.Empty<IMonObjectPrototype>(), settings)
		{
		}


        public override string DisplayText
        {
            get
            {
                return MonDivideValueConverter.GetDisplayText(this);   
            }
        }

		/// <summary>
		/// Has no initializer, so an instance built by the JSON constructor holds 0 until Divider
		/// is assigned.
		/// </summary>
		private double _divider;
        [AnalyticsProperty(analyticTypeValue: AnalyticsPropertyType.AnalyticOnly)]
        public double Divider
		{
			get
			{
				return this._divider;
			}
			set
			{
				_divider = value;
                // DisplayText is derived from Divider, so listeners are told that both changed.
                RaisePropertyChanged(nameof(Divider));
                RaisePropertyChanged(nameof(DisplayText));
            }
		}

		protected override MonDivideValueConverter CreateObject(IMonValueConverterOwner owner, MonSingleId newId, MonInstanceOptions options)
		{
			// The owner must implement IMonValueConverterOwnerInternal, or the cast throws
			// InvalidCastException.
			return ((IMonValueConverterOwnerInternal)owner).SetValueConverterInternal<MonDivideValueConverter>(options);
		}

		protected override void Fill(MonDivideValueConverter newObject)
		{
			base.Fill(newObject);
			newObject.Divider = this.Divider;
		}
	}
}
