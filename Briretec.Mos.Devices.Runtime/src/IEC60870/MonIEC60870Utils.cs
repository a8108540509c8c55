/*
 * Extension helpers for IEC 60870-5 control points. They turn a configured control address into a
 * command type identifier or into a select-before-operate copy. They also unpack a received
 * command information object into its select flag, timestamp and value. Each InformationObject
 * helper dispatches on the object's Type and casts it to the matching command class, and a type it
 * does not handle throws ArgumentOutOfRangeException. The helpers keep no state; the constants are
 * plain values for callers.
 */
using System;
using Briretec.Mos.Devices.IEC60870.Addresses;
using Briretec.Mos.Devices.IEC60870.Addresses.Control;
using Briretec.Mos.Devices.IEC60870.Addresses.Monitor;
using Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101;
using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Devices.Runtime.IEC60870
{
    public static class MonIEC60870Utils
    {
        public const int ADDRESS_PER_BLOCK = 350;
        
        public const float MIN_NORMALIZED_VALUE  = -1;
        /// <summary>
        /// Inclusive bounds of the normalized setpoint range: exactly -1 at the bottom, and just
        /// below 1 at the top because the positive side stops short of 1.
        /// </summary>
        public const float MAX_NORMALIZED_VALUE  = 0.9999695f;
        
        public const int DOUBLE_COMMAND_ONE = 1;
        public const int DOUBLE_COMMAND_TWO = 2;
        
        /// <summary>
        /// Plain int codes from 0 to 3, so they can be compared with the raw qualifier number
        /// rather than an enum.
        /// </summary>
        public const int NO_ADDITIONAL_QU = 0; 
        public const int SHORT_PULSE = 1; 
        public const int LONG_PULSE = 2; 
        public const int PERSISTENT = 3; 

        public static TypeID ASDUType(this IMonCommonControlDataAddress control)
        {
            // Each control kind yields its time-tagged type when UseTimestamp is set and its
            // untimed type otherwise. For example, C_SE_SV with UseTimestamp true gives C_SE_TB_1,
            // and with it false gives C_SE_NB_1. An unlisted kind throws rather than falling back
            // to a default.
            return control.ASDUType switch
            {
                MonControlASDUType.C_SC => (control.UseTimestamp
                    ? TypeID.C_SC_TA_1
                    : TypeID.C_SC_NA_1),
                MonControlASDUType.C_DC => (control.UseTimestamp
                    ? TypeID.C_DC_TA_1
                    : TypeID.C_DC_NA_1),
                MonControlASDUType.C_RC => (control.UseTimestamp
                    ? TypeID.C_RC_TA_1
                    : TypeID.C_RC_NA_1),
                MonControlASDUType.C_SE_NV =>
                    (control.UseTimestamp
                        ? TypeID.C_SE_TA_1
                        : TypeID.C_SE_NA_1),
                MonControlASDUType.C_SE_SV =>
                    (control.UseTimestamp
                        ? TypeID.C_SE_TB_1
                        : TypeID.C_SE_NB_1),
                MonControlASDUType.C_SE_FV =>
                    (control.UseTimestamp
                        ? TypeID.C_SE_TC_1
                        : TypeID.C_SE_NC_1),
                MonControlASDUType.C_BO =>
                    (control.UseTimestamp
                        ? TypeID.C_BO_TA_1
                        : TypeID.C_BO_NA_1),
                _ => throw new ArgumentOutOfRangeException()
            };
        }
        
        public static bool TryConvertToSBO(
            this IMonCommonControlDataAddress control,
            out IMonControlDataAddressPrototype sbo)
        {
            // Bitstring commands have no select step; IsSelector also reports false for them. So
            // no select variant is offered, and the caller gets false with a null sbo.
            if (control.ASDUType == MonControlASDUType.C_BO)
            {
                sbo = null;
                return false;
            }

            try
            {
                // The select variant is built by turning the control into its tag text and parsing
                // that text back. Option is then set on the parsed object instead of on the
                // caller's control.
                var parser = new MonIEC60870DataAddressParser();
                var tag = control.ToString();
                // The cast throws if the parsed result is not a control prototype; the catch below
                // turns that into a false result.
                sbo = (IMonControlDataAddressPrototype)parser.Parse(tag, MonPrototypeSettings.Deep);
                sbo.Option = MonControlASDUOption.Select;
                return true;
            }
            catch
            {
                // ignored
                sbo = null;
                // Any failure, whether a parse error, a bad cast or a null, ends here with sbo
                // null. The caller only sees false and no exception.
                return false;
            }
        }

        public static bool IsSelector(
            this InformationObject informationObject)
        {
            // Single, double and step commands keep the select flag on the object itself, while
            // the setpoint types below keep it inside their QOS qualifier.
            if (informationObject.Type == TypeID.C_SC_NA_1
                || informationObject.Type == TypeID.C_SC_TA_1)
                return ((SingleCommand)informationObject).Select;

            if (informationObject.Type == TypeID.C_DC_NA_1
                || informationObject.Type == TypeID.C_DC_TA_1)
                return ((DoubleCommand)informationObject).Select;

            if (informationObject.Type == TypeID.C_RC_NA_1
                || informationObject.Type == TypeID.C_RC_TA_1)
                return ((StepCommand)informationObject).Select;

            if (informationObject.Type == TypeID.C_SE_NA_1
                || informationObject.Type == TypeID.C_SE_TA_1)
                return ((SetpointCommandNormalized)informationObject).QOS.Select;

            if (informationObject.Type == TypeID.C_SE_NB_1
                || informationObject.Type == TypeID.C_SE_TB_1)
                return ((SetpointCommandScaled)informationObject).QOS.Select;

            if (informationObject.Type == TypeID.C_SE_NC_1
                || informationObject.Type == TypeID.C_SE_TC_1)
                return ((SetpointCommandShort)informationObject).QOS.Select;

            if (informationObject.Type == TypeID.C_BO_NA_1
                || informationObject.Type == TypeID.C_BO_TA_1)
                return false;
            
            // Monitoring types, and any other type outside the command set, reach this throw.
            throw new ArgumentOutOfRangeException(nameof(informationObject));
        }

        public static DateTime GetTimestamp(
            this InformationObject informationObject)
        {
            // This number is passed to GetDateTime as the starting year for the timestamp's
            // two-digit year. Under that reading, a stored year of 24 is read as 2024.
            var start = 2000;
            // Only the time-tagged TA, TB and TC types are checked here. An untimed NA command
            // throws below, so callers must know the object carries a CP56Time2a before calling.
            if (informationObject.Type == TypeID.C_SC_TA_1)
                return ((SingleCommandWithCP56Time2a)informationObject)
                    .Timestamp.GetDateTime(start);

            if (informationObject.Type == TypeID.C_DC_TA_1)
                return ((DoubleCommandWithCP56Time2a)informationObject)
                    .Timestamp.GetDateTime(start);

            if (informationObject.Type == TypeID.C_RC_TA_1)
                return ((StepCommandWithCP56Time2a)informationObject)
                    .Timestamp.GetDateTime(start);

            if (informationObject.Type == TypeID.C_SE_TA_1)
                return ((SetpointCommandNormalizedWithCP56Time2a)informationObject)
                    .Timestamp.GetDateTime(start);

            if (informationObject.Type == TypeID.C_SE_TB_1)
                return ((SetpointCommandScaledWithCP56Time2a)informationObject)
                    .Timestamp.GetDateTime(start);

            if (informationObject.Type == TypeID.C_SE_TC_1)
                return ((SetpointCommandShortWithCP56Time2a)informationObject)
                    .Timestamp.GetDateTime(start);

            if (informationObject.Type == TypeID.C_BO_TA_1)
                return ((Bitstring32CommandWithCP56Time2a)informationObject)
                    .Timestamp.GetDateTime(start);

            throw new ArgumentOutOfRangeException(nameof(informationObject));
        }
        
        public static object GetValue(this InformationObject informationObject)
        {
            // The result is boxed as object, so the caller must know which command type produced
            // it to unbox it correctly.
            if (informationObject.Type == TypeID.C_SC_NA_1
                || informationObject.Type == TypeID.C_SC_TA_1)
                return ((SingleCommand)informationObject).State;

            // Double and step command states are enums converted to short, so the caller receives
            // a numeric code rather than the enum.
            if (informationObject.Type == TypeID.C_DC_NA_1
                || informationObject.Type == TypeID.C_DC_TA_1)
                return (short)((DoubleCommand)informationObject).State;

            if (informationObject.Type == TypeID.C_RC_NA_1
                || informationObject.Type == TypeID.C_RC_TA_1)
                return (short)((StepCommand)informationObject).State;

            if (informationObject.Type == TypeID.C_SE_NA_1
                || informationObject.Type == TypeID.C_SE_TA_1)
                return ((SetpointCommandNormalized)informationObject).NormalizedValue;

            // The raw scaled integer is returned as is; no scale factor is applied here.
            if (informationObject.Type == TypeID.C_SE_NB_1
                || informationObject.Type == TypeID.C_SE_TB_1)
                return ((SetpointCommandScaled)informationObject)
                    .ScaledValue.ShortValue;

            if (informationObject.Type == TypeID.C_SE_NC_1
                || informationObject.Type == TypeID.C_SE_TC_1)
                return ((SetpointCommandShort)informationObject)
                    .Value;

            // Both bitstring variants are read through Bitstring32Command, so the time-tagged type
            // must be castable to it.
            if (informationObject.Type == TypeID.C_BO_NA_1
                || informationObject.Type == TypeID.C_BO_TA_1)
                return ((Bitstring32Command)informationObject).Value;

            throw new ArgumentOutOfRangeException(nameof(informationObject));
        }

        /// <summary>
        /// A higher number ranks higher, in the order the options are declared, from COT (1) up to
        /// Value (6); each option has its own rank, so the elements of one IOA stay apart. Options
        /// not listed throw instead of getting a default rank.
        /// </summary>
        public static int GetOptionPriority(this MonMonitorASDUOption option)
        {
            // The ranks are fixed numbers; inserting a new option means renumbering the ones after
            // it to keep the order given above.
            return option switch
            {
                MonMonitorASDUOption.COT => 1,
                MonMonitorASDUOption.Quality => 2,
                MonMonitorASDUOption.SQ => 3,
                MonMonitorASDUOption.Timestamp => 4,
                MonMonitorASDUOption.Transient => 5,
                MonMonitorASDUOption.Value => 6,
                _ => throw new ArgumentOutOfRangeException(nameof(option), option, null)
            };
        }
    }
}
