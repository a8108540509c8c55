using System;

using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.Reference;
using Briretec.Mos.Core.ValueSources;
using Briretec.Common.Collections.ObjectModel;

namespace Briretec.Mos.Core.Converters.Scaling
{
    /// <summary>
    /// Applies linear scaling between two scaled ranges.
    /// This is the equation that is used in linear scaling.<br/>
    /// y = mx + b where, m = (scaled hi - scaled lo) / (raw hi - raw lo); and b = ScaledHi - mRawHi.
    /// </summary>
    [MonAspectClass]
    [MonInstance(CompatibleVersions="1.*.*.*")]
    [MonDataType]
    [MonSearchAlias("Linear Scaling")]
    public partial class MonLinearScaleValueConverter : MonValueConverter
    {
        // Knowing the raw range is absolutely essential.
        // This needs to stay in the declared order as it is also used by the serializer. 
        [MonFieldAspect]
        private Double _rawHight = 1.0d;

        // Knowing the raw range is absolutely essential.
        [MonFieldAspect]
        private Double _rawLow = 0.0d;

        // Knowing the scaled range is absolutely essential.
        [MonFieldAspect]
        private Double _scaledHight = 1.0d;

        // Knowing the scaled range is absolutely essential.
        [MonFieldAspect]
        private Double _scaledLow = 0.0d;

        #region Clamping

        /// <summary>
        /// Used to limit the output of linear scale to the ScaleLow value if input goes beyond the scaled value range.
        /// </summary>
        [MonFieldAspect]
        private bool _clampLow = true;

        /// <summary>
        /// Used to limit the output of linear scale to the ScaleHigh value if input goes beyond the scaled value range.
        /// </summary>
        [MonFieldAspect]
        private bool _clampHigh = true;
        #endregion

        /// <summary>
        /// Together with RawLow, this sets the input span used for the slope. For example, with raw
        /// 4..20 and scaled 0..100, m = (100 - 0) / (20 - 4) = 6.25 and b = 100 - 6.25 * 20 = -25.
        /// A raw value of 12 then gives 6.25 * 12 - 25 = 50.
        /// </summary>
        [MonProperty("RawHight")]
        [MonPropertyAspect(Attribute = MonPropertyAttributes.Configurable | MonPropertyAttributes.Visible | MonPropertyAttributes.DesignModifiable)]
        [MonSetterValidationAspect(Attribute = MonValidationTypeAttributes.MustBeGreaterThanOrEqualToNull)]
        [MonDefaultValue(1.0d)]
        public Double RawHight
        {
            get
            {
                return _rawHight;
            }
            set
            {
                _rawHight = value;
            }
        }

        /// <summary>
        /// This is the low end of the input span. With the defaults of 0..1 on both the raw and
        /// scaled sides, m = 1 and b = 0, so values pass through unchanged until the ranges are
        /// configured.
        /// </summary>
        [MonProperty("RawLow")]
        [MonPropertyAspect(Attribute = MonPropertyAttributes.Configurable | MonPropertyAttributes.Visible | MonPropertyAttributes.DesignModifiable)]
        [MonSetterValidationAspect(Attribute = MonValidationTypeAttributes.MustBeGreaterThanOrEqualToNull)]
        [MonDefaultValue(0.0d)]
        public Double RawLow
        {
            get
            {
                return _rawLow;
            }
            set
            {
                _rawLow = value;
            }
        }

        /// <summary>
        /// Together with ScaledLow, this sets the output span. It also gives b through b =
        /// ScaledHight - m * RawHight, so a raw value equal to RawHight always maps to exactly this
        /// value.
        /// </summary>
        [MonProperty("ScaledHight")]
        [MonPropertyAspect(Attribute = MonPropertyAttributes.Configurable | MonPropertyAttributes.Visible | MonPropertyAttributes.DesignModifiable)]
        [MonSetterValidationAspect(Attribute = MonValidationTypeAttributes.MustBeGreaterThanOrEqualToNull)]
        [MonDefaultValue(1.0d)]
        public Double ScaledHight
        {
            get
            {
                return _scaledHight;
            }
            set
            {
                _scaledHight = value;
            }
        }

        /// <summary>
        /// This is the output value reached when the raw input equals RawLow. In the 4..20 to
        /// 0..100 example, a raw value of 4 gives 6.25 * 4 - 25 = 0.
        /// </summary>
        [MonProperty("ScaledLow")]
        [MonPropertyAspect(Attribute = MonPropertyAttributes.Configurable | MonPropertyAttributes.Visible | MonPropertyAttributes.DesignModifiable)]
        [MonSetterValidationAspect(Attribute = MonValidationTypeAttributes.MustBeGreaterThanOrEqualToNull)]
        [MonDefaultValue(0.0d)]
        public Double ScaledLow
        {
            get
            {
                return _scaledLow;
            }
            set
            {
                _scaledLow = value;
            }
        }

        /// <summary>
        /// When true, the output is held at ScaledHight for inputs above the raw range. In the
        /// 4..20 to 0..100 example, a raw value of 24 would otherwise give 125.
        /// </summary>
        [MonProperty("ClampHigh")]
        [MonPropertyAspect (Attribute = MonPropertyAttributes.Configurable | MonPropertyAttributes.Visible | MonPropertyAttributes.DesignModifiable)]
        [MonSetterValidationAspect (Attribute = MonValidationTypeAttributes.MustBeNotNull)]
        [MonDefaultValue(true)]
        public bool ClampHigh
        {
            get
            {
                return _clampHigh;
            }
            set
            {
                _clampHigh = value;
            }
        }

        /// <summary>
        /// When true, the output is held at ScaledLow for inputs below the raw range. In the 4..20
        /// to 0..100 example, a raw value of 0 would otherwise give -25.
        /// </summary>
        [MonProperty("ClampLow")]
        [MonPropertyAspect(Attribute = MonPropertyAttributes.Configurable | MonPropertyAttributes.Visible | MonPropertyAttributes.DesignModifiable)]
        [MonSetterValidationAspect(Attribute = MonValidationTypeAttributes.MustBeNotNull)]
        [MonDefaultValue(true)]
        public bool ClampLow
        {
            get
            {
                return _clampLow;
            }
            set
            {
                _clampLow = value;
            }
        }

        /// <summary>
        /// For use by the Serializer.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="options"></param>
        protected MonLinearScaleValueConverter(IMonContext context, MonInstanceOptions options)
            : base(context, options)
        {
        }

        /// <summary>
        /// For Object Model Creation
        /// </summary>
        protected MonLinearScaleValueConverter(MonObjectStamp objectStamp)
            : base(objectStamp)
        {
        }

    }
}
