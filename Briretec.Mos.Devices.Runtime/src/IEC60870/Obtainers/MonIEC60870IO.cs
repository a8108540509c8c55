/*
 * Turns one information object from a received IEC 60870 ASDU into a flat, read-only record
 * holding the address, value, quality, optional timestamp and cause of transmission. The static
 * factory checks the ASDU's type identifier, casts the element to the matching object class and
 * copies its fields. Only codes that carry a CP56Time2a stamp also fill Time. Types outside the
 * listed monitoring groups give null, except a read command, which gives a record with only
 * address, COT and the negative flag.
 */
using System;

using Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101;

namespace Briretec.Mos.Devices.Runtime.IEC60870.Obtainers
{
    public sealed class MonIEC60870IO
    {
        /// <summary>
        /// Private so that records are built only through FromObject; with private setters, a
        /// record cannot change once it is returned.
        /// </summary>
        private MonIEC60870IO()
        {
        }

        /// <summary>
        /// The casts trust the type identifier: if the element is not of the class that code
        /// implies, the cast throws InvalidCastException.
        /// </summary>
        public static MonIEC60870IO FromObject(ASDU asdu, InformationObject element)
        {
            MonIEC60870IO monObject = new MonIEC60870IO();
            monObject.ObjectAddress = element.ObjectAddress;
            monObject.COT = (ushort)asdu.Cot;
            monObject.IsNegative = asdu.IsNegative;

            // Each group lists three codes, and all three are first read through the same base
            // class. Only the last code in each group is cast again to read its timestamp.
            if (asdu.TypeId == TypeID.M_ME_NC_1 ||
                asdu.TypeId == TypeID.M_ME_TC_1 ||
                asdu.TypeId == TypeID.M_ME_TF_1)
            {
                MeasuredValueShort measurement = (MeasuredValueShort)element;

                monObject.Value = measurement.Value;
                monObject.Quality = measurement.Quality;

                if (asdu.TypeId == TypeID.M_ME_TF_1)
                {
                    MeasuredValueShortWithCP56Time2a measurementTime = (MeasuredValueShortWithCP56Time2a)element;

                    // Every timed branch passes this same argument. The codes ending in TA (and TB
                    // or TC for measured values) are not re-cast, so their records keep Time as
                    // null.
                    monObject.Time = measurementTime.Timestamp.GetDateTime(2000);
                }
            }
            else if (asdu.TypeId == TypeID.M_ME_NB_1 ||
                asdu.TypeId == TypeID.M_ME_TB_1 ||
                asdu.TypeId == TypeID.M_ME_TE_1)
            {
                MeasuredValueScaled measurement = (MeasuredValueScaled)element;

                // Value is typed object, so its runtime type depends on which branch filled it.
                monObject.Value = measurement.ScaledValue.ShortValue;
                monObject.Quality = measurement.Quality;

                if (asdu.TypeId == TypeID.M_ME_TE_1)
                {
                    MeasuredValueScaledWithCP56Time2a measurementTime = (MeasuredValueScaledWithCP56Time2a)element;

                    monObject.Time = measurementTime.Timestamp.GetDateTime(2000);
                }
            }
            else if (asdu.TypeId == TypeID.M_SP_NA_1 ||
                asdu.TypeId == TypeID.M_SP_TA_1 ||
                asdu.TypeId == TypeID.M_SP_TB_1)
            {
                SinglePointInformation measurement = (SinglePointInformation)element;

                monObject.Value = measurement.Value;
                monObject.Quality = measurement.Quality;

                if (asdu.TypeId == TypeID.M_SP_TB_1)
                {
                    SinglePointWithCP56Time2a measurementTime = (SinglePointWithCP56Time2a)element;

                    monObject.Time = measurementTime.Timestamp.GetDateTime(2000);
                }
            }
            else if (asdu.TypeId == TypeID.M_DP_NA_1 ||
                asdu.TypeId == TypeID.M_DP_TA_1 ||
                asdu.TypeId == TypeID.M_DP_TB_1)
            {
                DoublePointInformation measurement = (DoublePointInformation)element;

                monObject.Value = measurement.Value;
                monObject.Quality = measurement.Quality;

                if (asdu.TypeId == TypeID.M_DP_TB_1)
                {
                    DoublePointWithCP56Time2a measurementTime = (DoublePointWithCP56Time2a)element;

                    monObject.Time = measurementTime.Timestamp.GetDateTime(2000);
                }
            }
            else if (asdu.TypeId == TypeID.M_ME_NA_1 ||
                asdu.TypeId == TypeID.M_ME_TA_1 ||
                asdu.TypeId == TypeID.M_ME_TD_1)
            {
                MeasuredValueNormalized measurement = (MeasuredValueNormalized)element;

                // Value takes whatever NormalizedValue returns, unconverted.
                monObject.Value = measurement.NormalizedValue;
                monObject.Quality = measurement.Quality;

                if (asdu.TypeId == TypeID.M_ME_TD_1)
                {
                    MeasuredValueNormalizedWithCP56Time2a measurementTime = (MeasuredValueNormalizedWithCP56Time2a)element;

                    monObject.Time = measurementTime.Timestamp.GetDateTime(2000);
                }
            }
            else if (asdu.TypeId == TypeID.M_ST_NA_1 ||
                asdu.TypeId == TypeID.M_ST_TA_1 ||
                asdu.TypeId == TypeID.M_ST_TB_1)
            {
                StepPositionInformation measurement = (StepPositionInformation)element;

                monObject.Value = measurement.Value;
                monObject.Quality = measurement.Quality;
                // Transient is set only here; for every other type it stays false.
                monObject.Transient = measurement.Transient;

                if (asdu.TypeId == TypeID.M_ST_TB_1)
                {
                    StepPositionWithCP56Time2a measurementTime = (StepPositionWithCP56Time2a)element;

                    monObject.Time = measurementTime.Timestamp.GetDateTime(2000);
                }
            }
            else if (asdu.TypeId == TypeID.M_IT_NA_1 ||
                asdu.TypeId == TypeID.M_IT_TA_1 ||
                asdu.TypeId == TypeID.M_IT_TB_1)
            {
                IntegratedTotals measurement = (IntegratedTotals)element;

                // Integrated totals carry no quality property, so the counter fields are read from
                // BCR instead.
                monObject.Value = measurement.BCR.Value;
                // SequenceNumber is filled only for integrated totals and is 0 for every other
                // type.
                monObject.SequenceNumber = measurement.BCR.SequenceNumber;

                // Quality is rebuilt from the counter flags: Invalid maps to Invalid, Adjusted to
                // NonTopical and Carry to Substituted. Any other flag keeps its default.
                monObject.Quality = new QualityDescriptor()
                {
                    Invalid = measurement.BCR.Invalid,
                    NonTopical = measurement.BCR.Adjusted,
                    Substituted = measurement.BCR.Carry
                };

                if (asdu.TypeId == TypeID.M_IT_TB_1)
                {
                    IntegratedTotalsWithCP56Time2a measurementTime = (IntegratedTotalsWithCP56Time2a)element;

                    monObject.Time = measurementTime.Timestamp.GetDateTime(2000);
                }
            }
            else if (asdu.TypeId == TypeID.M_BO_NA_1 ||
                asdu.TypeId == TypeID.M_BO_TA_1 ||
                asdu.TypeId == TypeID.M_BO_TB_1)
            {
                Bitstring32 measurement = (Bitstring32)element;

                monObject.Value = measurement.Value;
                monObject.Quality = measurement.Quality;

                if (asdu.TypeId == TypeID.M_BO_TB_1)
                {
                    Bitstring32WithCP56Time2a measurementTime = (Bitstring32WithCP56Time2a)element;

                    monObject.Time = measurementTime.Timestamp.GetDateTime(2000);
                }
            }
            else if (asdu.TypeId != TypeID.C_RD_NA_1)
            {
                // A read command (C_RD_NA_1) skips this return and falls through with Value,
                // Quality and Time unset, so callers must handle null in both cases.
                return null;
            }

            // SpecifyKind relabels the timestamp as Unspecified and leaves its clock value as it
            // is. For example, 10:00 stays 10:00 but is no longer marked as UTC or local. When
            // Time is null, this step is skipped.
            if (monObject.Time.HasValue)
                monObject.Time = DateTime.SpecifyKind(monObject.Time.Value, DateTimeKind.Unspecified);

            return monObject;
        }

        public int ObjectAddress { get; private set; }

        /// <summary>
        /// Callers must check the runtime type of Value before using it; for a read command it is
        /// null.
        /// </summary>
        public object Value { get; private set; }

        public DateTime? Time { get; private set; }

        public QualityDescriptor Quality { get; private set; }

        /// <summary>
        /// Holds the numeric value of the ASDU's cause-of-transmission enum, cast to ushort.
        /// </summary>
        public ushort COT { get; private set; }

        public bool Transient { get; private set; }

        public int SequenceNumber { get; private set; }

        public bool IsNegative { get; private set; }
    }
}
