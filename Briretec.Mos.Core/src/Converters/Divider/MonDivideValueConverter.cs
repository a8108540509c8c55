/*
 * Defines a divide-by-constant value converter. The design-time object holds a Divider.
 * GetKnownPrototype snapshots that value into a MonDivideValueConverterPrototype, and
 * GetRuntimeInstanceImpl builds the MonRuntimeDivideValueConverter that does the arithmetic. The
 * static GetDisplayText lets the converter and its prototype build the same label through their
 * common interface.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Transactions;

namespace Briretec.Mos.Core.Converters.Divider
{
    public class MonDivideValueConverter : MonValueConverter<MonRuntimeDivideValueConverter, MonDivideValueConverterPrototype>, IMonCommonDivideValueConverter
	{
        public const double DEFAULT_DIVIDER = 1;
        public const string DIVIDER_ALIAS = "D";

        public const string CONVERTER_DISPLAY_MARKER = "DIV";
        public const string CONVERTER_DISPLAY_FORMAT = CONVERTER_DISPLAY_MARKER + " {0}";

        [MonAspectSettings(RelatedProperties = new[] { "Divider", })]
        private double _divider = DEFAULT_DIVIDER;

        protected MonDivideValueConverter(IMonContext context, MonInstanceOptions options)
            : base(context, options)
        {
        }

        protected MonDivideValueConverter(MonObjectStamp stamp)
            : base(stamp)
        {
        }


        [MonCallerAccess]
        [MonPermission(MonTagPermissions.UpdateTag)]
        [DisplayName("Divider")]
        public double Divider
        {
            get { return this._divider; }
            set { this._divider = value; }
        }

        /// <summary>
        /// Takes the common interface so prototypes can reuse it. Invariant culture keeps the
        /// decimal point fixed, so a Divider of 0.5 reads "DIV 0.5" even where the current culture
        /// would write "0,5".
        /// </summary>
        internal static string GetDisplayText(IMonCommonDivideValueConverter conv)
        {
            return string.Format(CONVERTER_DISPLAY_FORMAT, conv.Divider.ToString(CultureInfo.InvariantCulture));
        }

        public override string DisplayText
        {
            get
            {
                return GetDisplayText(this);
            }
        }



        public override MonDivideValueConverterPrototype GetKnownPrototype(MonPrototypeSettings settings)
        {
            return new MonDivideValueConverterPrototype(this, settings);
        }

        public override bool CanConvertDataType(MonDataType dataType)
        {
            // A null type is reported as unconvertible instead of throwing. Only numbers and
            // numeric arrays pass.
            if (dataType == null)
                return false;

            return dataType.IsNumberOrNumericArray;
        }

        protected override void ChildItemsChangedCoreHandler (object sender, IMonCollectionChangedArgs<IMonTrackingObject> args)
		{
			// This converter does not handle child collection changes, so any notification routed
			// here throws.
			throw new NotSupportedException();
		}

		protected override MonRuntimeDivideValueConverter GetRuntimeInstanceImpl ()
		{
			return new MonRuntimeDivideValueConverter(this);
		}
    }
}
