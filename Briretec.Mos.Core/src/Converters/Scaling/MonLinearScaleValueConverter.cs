namespace Briretec.Mos.Core.Converters.Scaling {
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using Briretec.Mos.Core.Aspects;
    using Briretec.Mos.Core.DataTypes;
    using Briretec.Mos.Core.Infrastructure;
    using Briretec.Mos.Core.ObjectModel;
    using Briretec.Mos.Core.Permissions;
    using Briretec.Mos.Core.Transactions;

    /// <summary>
    /// Class that represents a MonValueConverter that converts data linearly based on RawHigh, RawLow, ScaledHigh, and ScaledLow settings.
    /// The raw range is typically the range of data produced by underlying device hardware, and the scaled range defines a range 
    /// that would be more usable for applications and modelers.
    /// 
    /// The linear scale converter converts to and from the raw and scaled ranges using the following formulas:
    /// 
    /// ToRaw: y = ((x - ScaledLow) / (ScaledHigh - ScaledLow)) * (RawHigh - RawLow) + RawLow
    /// 
    /// ToScaled: x = ((y - RawLow) / (RawHigh - RawLow)) * (ScaledHigh - ScaledLow) + ScaledLow
    /// 
    /// The conversion only happens for numerical data types. Other data types are unchanged. An example use of linear scaling is to produce
    /// a percentage value in the 0.0 - 100.0 percent range from data that is produced from a raw hardware value that is in the 0.0 thru 0.05 volt range.
    /// 
    /// RawLow: 0.0 volts, RawHigh: 0.05 volts, ScaledLow: 0.0, ScaledHigh: 100.0
    /// </summary>
    public sealed class MonLinearScaleValueConverter : MonValueConverter<MonRuntimeLinearScaleValueConverter, MonLinearScaleValueConverterPrototype>, IMonCommonLinearScaleValueConverter {
        /// <summary>
        /// The converter display delimiter that separates the converter values.
        /// </summary>
        public const string CONVERTER_DISPLAY_DELIMITER = ";";

        /// <summary>
        /// The converter display end value marker that indicates the end of converter values.
        /// </summary>
        public const string CONVERTER_DISPLAY_END_VALUES_MARKER = ")";

        /// <summary>
        /// Format for creating the converter display text.
        /// </summary>
        public const string CONVERTER_DISPLAY_FORMAT = CONVERTER_DISPLAY_MARKER
            + CONVERTER_DISPLAY_START_VALUES_MARKER
            + "{0}" + CONVERTER_DISPLAY_DELIMITER
            + "{1}" + CONVERTER_DISPLAY_DELIMITER
            + "{2}" + CONVERTER_DISPLAY_DELIMITER
            + "{3}"
            + CONVERTER_DISPLAY_END_VALUES_MARKER;

        /// <summary>
        /// The converter display marker.
        /// </summary>
        public const string CONVERTER_DISPLAY_MARKER = "LIN";

        /// <summary>
        /// The converter display start value marker that indicates the start of converter values.
        /// </summary>
        public const string CONVERTER_DISPLAY_START_VALUES_MARKER = " (";

        /// <summary>
        /// Default raw high to use if not provided.
        /// </summary>
        public const double DEFAULT_RAW_HIGHT = 100.0;

        /// <summary>
        /// Default raw low to use if not provided.
        /// </summary>
        public const double DEFAULT_RAW_LOW = 0.0;

        /// <summary>
        /// Default scaled high to use if not provided.
        /// </summary>
        public const double DEFAULT_SCALED_HIGHT = 10000.0;

        /// <summary>
        /// Default scaled low to use if not provided.
        /// </summary>
        public const double DEFAULT_SCALED_LOW = 0.0;

        /// <summary>
        /// Alias of the raw high.
        /// </summary>
        public const string RAW_HIGHT_ALIAS = "RH";

        /// <summary>
        /// Alias of the raw low.
        /// </summary>
        public const string RAW_LOW_ALIAS = "RL";

        /// <summary>
        /// Alias of the scaled high.
        /// </summary>
        public const string SCALED_HIGHT_ALIAS = "SH";

        /// <summary>
        /// Alias of the scaled low.
        /// </summary>
        public const string SCALED_LOW_ALIAS = "SL";

        /// <summary>
        /// The raw high to scale against.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new string[] { nameof(RawHight) })]
        private double _rawHight = DEFAULT_RAW_HIGHT;

        /// <summary>
        /// The raw low to scale against.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new string[] { nameof(RawLow) })]
        private double _rawLow = DEFAULT_RAW_LOW;

        /// <summary>
        /// The scaled high to scale against.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new string[] { nameof(ScaledHight) })]
        private double _scaledHight = DEFAULT_SCALED_HIGHT;

        /// <summary>
        /// The scaled low to scale against.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new string[] { nameof(ScaledLow) })]
        private double _scaledLow = DEFAULT_SCALED_LOW;

        /// <summary>
        /// Default clamp setting to use. Default to false because it is not clamped.
        /// </summary>
        public const Boolean DEFAULT_CLAMP_LOW = false;

        /// <summary>
        /// Backing storage value for clamping low.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new string[] { nameof(ClampLow) })]
        private bool _clampLow = DEFAULT_CLAMP_LOW;

        /// <summary>
        /// Default clamp setting to use. Default to false because it is not clamped.
        /// </summary>
        public const Boolean DEFAULT_CLAMP_HIGH = false;

        /// <summary>
        /// Backing storage value for clamping high.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new string[] { nameof(ClampHigh) })]
        private bool _clampHigh = DEFAULT_CLAMP_HIGH;

        /// <summary>
        /// Initializes a new instance of the <see cref="MonLinearScaleValueConverter"/> class.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="options">The instance options.</param>
        internal MonLinearScaleValueConverter(IMonContext context, MonInstanceOptions options) : base(context, options) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MonLinearScaleValueConverter"/> class.
        /// </summary>
        /// <param name="stamp">The object stamp.</param>
        public MonLinearScaleValueConverter(MonObjectStamp stamp) : base(stamp) {
        }

        /// <summary>
        /// Handles obtaining an update notification on the child items changed event.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="args">Arguments with the event.</param>
        protected override void ChildItemsChangedCoreHandler(object sender, IMonCollectionChangedArgs<IMonTrackingObject> args) {
            // This converter holds only scalar settings and no child items, so any child-change
            // notification that reaches it throws NotSupportedException.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Gets the known prototype.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <returns>MonPrototypeBase.</returns>
        public override MonLinearScaleValueConverterPrototype GetKnownPrototype(MonPrototypeSettings settings) {
            // Each call builds a new prototype from this instance and the given settings.
            return new MonLinearScaleValueConverterPrototype(this, settings);
        }

        /// <summary>
        /// Gets the display text.
        /// </summary>
        /// <param name="conv">The converter built on IMonCommonLinearScaleValueConverter</param>
        /// <returns>The display text.</returns>
        internal static string GetDisplayText(IMonCommonLinearScaleValueConverter conv) {
            // Values appear in the order raw high, raw low, scaled high, scaled low, so high comes
            // before low in each pair. The invariant culture always uses '.' as the decimal
            // separator, so it cannot be confused with the ';' delimiter. With the defaults the
            // text is "LIN (100;0;10000;0)".
            return string.Format(MonLinearScaleValueConverter.CONVERTER_DISPLAY_FORMAT, conv.RawHight.ToString(CultureInfo.InvariantCulture), conv.RawLow.ToString(CultureInfo.InvariantCulture), conv.ScaledHight.ToString(CultureInfo.InvariantCulture), conv.ScaledLow.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Can convert data type.
        /// </summary>
        /// <param name="dataType">Type of the data.</param>
        /// <returns><c>true</c> if the specified data type can convert data type; otherwise, <c>false</c>.</returns>
        public override bool CanConvertDataType(MonDataType dataType) {
            // A null data type reports that it cannot be converted rather than throwing, so
            // callers may pass an unresolved type.
            if (dataType == null) {
                return false;
            }

            // Only numbers and numeric arrays qualify. Values of other data types are left
            // unchanged rather than being converted.
            return dataType.IsNumberOrNumericArray;
        }

        /// <summary>
        /// Gets the display text.
        /// </summary>
        /// <returns>The display text.</returns>
        public override string DisplayText => MonLinearScaleValueConverter.GetDisplayText(this);

        /// <summary>
        /// Gets the runtime instance implementation.
        /// Allows subclasses to provide functionality while allowing them to just return thier runtime instance type.
        /// </summary>
        /// <returns>The appropriate runtime instance derived from MonRuntimeInstance.</returns>
        protected override MonRuntimeLinearScaleValueConverter GetRuntimeInstanceImpl() {
            // Each call creates a new runtime converter bound to this instance.
            return new MonRuntimeLinearScaleValueConverter(this);
        }

        /// <summary>
        /// Gets or sets the raw high.
        /// </summary>
        /// <value>The raw high.</value>
        [MonCallerAccess]
        [MonPermission(MonTagPermissions.UpdateTag)]
        [DisplayName("Raw high")]
        public double RawHight {
            get {
                return this._rawHight;
            }
            set {
                // A write is skipped only when the difference is below float.Epsilon (about
                // 1.4e-45). In practice, only an equal value is skipped, not a merely close one. A
                // NaN value makes the comparison false, so NaN is always stored. Equal high and
                // low limits are accepted here.
                if (Math.Abs(this._rawHight - value) < float.Epsilon) {
                    return;
                }

                this._rawHight = value;
            }
        }

        /// <summary>
        /// Gets or sets the raw low.
        /// </summary>
        /// <value>The raw low.</value>
        [MonCallerAccess]
        [MonPermission(MonTagPermissions.UpdateTag)]
        [DisplayName("Raw low")]
        public double RawLow {
            get {
                return this._rawLow;
            }
            set {
                // This uses the same near-equality skip as RawHight, so only a practically
                // identical value leaves the field unwritten.
                if (Math.Abs(this._rawLow - value) < float.Epsilon) {
                    return;
                }

                this._rawLow = value;
            }
        }

        /// <summary>
        /// Gets or sets the scaled high.
        /// </summary>
        /// <value>The scaled high.</value>
        [MonCallerAccess]
        [MonPermission(MonTagPermissions.UpdateTag)]
        [DisplayName("Scaled high")]
        public double ScaledHight {
            get {
                return this._scaledHight;
            }
            set {
                // This uses the same near-equality skip as RawHight. ScaledHigh may end up below
                // ScaledLow, because nothing here orders the limits.
                if (Math.Abs(this._scaledHight - value) < float.Epsilon) {
                    return;
                }

                this._scaledHight = value;
            }
        }

        /// <summary>
        /// Gets or sets the scaled low.
        /// </summary>
        /// <value>The scaled low.</value>
        [MonCallerAccess]
        [MonPermission(MonTagPermissions.UpdateTag)]
        [DisplayName("Scaled low")]
        public double ScaledLow {
            get {
                return this._scaledLow;
            }
            set {
                // This uses the same near-equality skip as RawHight.
                if (Math.Abs(this._scaledLow - value) < float.Epsilon) {
                    return;
                }

                this._scaledLow = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether high values are clamped.
        /// </summary>
        /// <value><c>true</c> if the high values are clamped; otherwise, <c>false</c>.</value>
        [MonCallerAccess]
        [MonPermission(MonTagPermissions.UpdateTag)]
        [DisplayName("Clamp high")]
        public bool ClampHigh {
            get {
                return this._clampHigh;
            }
            set {
                // Clamp flags are assigned on every set with no equality check, unlike the four
                // range limits.
                this._clampHigh = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether low values are clamped.
        /// </summary>
        /// <value><c>true</c> if the low values are clamped; otherwise, <c>false</c>.</value>
        [MonCallerAccess]
        [MonPermission(MonTagPermissions.UpdateTag)]
        [DisplayName("Clamp low")]
        public bool ClampLow {
            get {
                return this._clampLow;
            }
            set {
                // This is assigned on every set, the same as ClampHigh.
                this._clampLow = value;
            }
        }
    }
}
