/*
 * Holds a snapshot of a linear scaling converter's settings: raw and scaled range bounds plus two
 * clamp flags. It is built either by copying a live MonLinearScaleValueConverter or from JSON, and
 * it recreates a converter through its owner, copying all six values onto it in Fill. Every setter
 * also raises DisplayText, because the shared GetDisplayText label is derived from these values.
 */
using System;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;

namespace Briretec.Mos.Core.Converters.Scaling
{
	public sealed class MonLinearScaleValueConverterPrototype : MonValueConverterPrototype<MonLinearScaleValueConverter>,
		IMonCommonLinearScaleValueConverter
	{
		/// <summary>
		/// The high bounds start from the converter's default constants. The low bounds and clamp
		/// flags start at the type defaults 0 and false when the object is built from JSON.
		/// </summary>
		private double _rawHight = MonLinearScaleValueConverter.DEFAULT_RAW_HIGHT;

		private double _rawLow;

		private double _scaledHight = MonLinearScaleValueConverter.DEFAULT_SCALED_HIGHT;

		private double _scaledLow;

		internal MonLinearScaleValueConverterPrototype ([NotNull] MonLinearScaleValueConverter original, MonPrototypeSettings settings)
			: base(original, settings)
		{
			// Each assignment goes through a setter, so two change notifications fire per value
			// during construction.
			this.RawHight = original.RawHight;
			this.RawLow = original.RawLow;
			this.ScaledHight = original.ScaledHight;
			this.ScaledLow = original.ScaledLow;
            this.ClampHigh = original.ClampHigh;
            this.ClampLow = original.ClampLow;
		}

        [Newtonsoft.Json.JsonConstructor]
		public MonLinearScaleValueConverterPrototype (MonPrototypeSettings settings)
			: base(Array.Empty<IMonObjectPrototype>(), settings)
		{
		}


        public override string DisplayText
        {
            get
            {
                return MonLinearScaleValueConverter.GetDisplayText(this);   
            }
        }

		public double RawHight
		{
			get
			{
				return this._rawHight;
			}
			set
			{
				_rawHight = value;
                RaisePropertyChanged(nameof(RawHight));
                RaisePropertyChanged(nameof(DisplayText));
			}
		}

		public double RawLow
		{
			get
			{
				return this._rawLow;
			}
			set
			{
				_rawLow = value;
                RaisePropertyChanged(nameof(RawLow));
                RaisePropertyChanged(nameof(DisplayText));
            }
		}

		public double ScaledHight
		{
			get
			{
				return this._scaledHight;
			}
			set
			{
				_scaledHight = value;
                RaisePropertyChanged(nameof(ScaledHight));
                RaisePropertyChanged(nameof(DisplayText));
            }
		}

		public double ScaledLow
		{
			get
			{
				return this._scaledLow;
			}
			set
			{
				_scaledLow = value;
                RaisePropertyChanged(nameof(ScaledLow));
                RaisePropertyChanged(nameof(DisplayText));
            }
		}

        private bool _clampHigh;
        public bool ClampHigh
        {
            get
            {
                return this._clampHigh;
            }
            set
            {
                _clampHigh = value;
                RaisePropertyChanged(nameof(ClampHigh));
                RaisePropertyChanged(nameof(DisplayText));
            }
        }

        private bool _clampLow;
        public bool ClampLow
        {
            get
            {
                return this._clampLow;
            }
            set
            {
                _clampLow = value;
                RaisePropertyChanged(nameof(ClampLow));
                RaisePropertyChanged(nameof(DisplayText));
            }
        }


        protected override MonLinearScaleValueConverter CreateObject(IMonValueConverterOwner owner, MonSingleId newId, MonInstanceOptions options)
		{
			// The owner must implement IMonValueConverterOwnerInternal, or the cast throws
			// InvalidCastException. The instance comes back from the owner's
			// SetValueConverterInternal call.
			return ((IMonValueConverterOwnerInternal)owner).SetValueConverterInternal<MonLinearScaleValueConverter>(options);
		}

		protected override void Fill (MonLinearScaleValueConverter newObject)
		{
			// Base state is copied first, then all six settings, so the new converter gets the
			// same ranges and clamp flags as this prototype.
			base.Fill(newObject);
			newObject.RawHight = RawHight;
			newObject.RawLow = RawLow;
			newObject.ScaledHight = ScaledHight;
			newObject.ScaledLow = ScaledLow;
            newObject.ClampHigh = ClampHigh;
            newObject.ClampLow = ClampLow;
		}
	}
}
