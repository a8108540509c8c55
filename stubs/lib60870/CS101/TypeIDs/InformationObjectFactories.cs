// Small working replacement for lib60870 (IEC 60870-5-101/104; no registry serves it), written for
// this project from its callers in Briretec.Mos.Devices.Runtime (IEC60870).
using System.Collections.Generic;
using Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS104.InformationObjects;

namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101.TypeIDs
{
    /// <summary>
    /// The decoder of each supported type identification.
    /// </summary>
    public static class InformationObjectFactories
    {
        private static readonly Dictionary<TypeID, IPrivateIOFactory> Factories = new Dictionary<TypeID, IPrivateIOFactory>
        {
            [TypeID.M_SP_NA_1] = SinglePointInformation.Factory(TypeID.M_SP_NA_1, 0),
            [TypeID.M_SP_TA_1] = SinglePointInformation.Factory(TypeID.M_SP_TA_1, 3),
            [TypeID.M_SP_TB_1] = SinglePointWithCP56Time2a.TimedFactory(),
            [TypeID.M_DP_NA_1] = DoublePointInformation.Factory(TypeID.M_DP_NA_1, 0),
            [TypeID.M_DP_TA_1] = DoublePointInformation.Factory(TypeID.M_DP_TA_1, 3),
            [TypeID.M_DP_TB_1] = DoublePointWithCP56Time2a.TimedFactory(),
            [TypeID.M_ST_NA_1] = StepPositionInformation.Factory(TypeID.M_ST_NA_1, 0),
            [TypeID.M_ST_TA_1] = StepPositionInformation.Factory(TypeID.M_ST_TA_1, 3),
            [TypeID.M_ST_TB_1] = StepPositionWithCP56Time2a.TimedFactory(),
            [TypeID.M_BO_NA_1] = Bitstring32.Factory(TypeID.M_BO_NA_1, 0),
            [TypeID.M_BO_TA_1] = Bitstring32.Factory(TypeID.M_BO_TA_1, 3),
            [TypeID.M_BO_TB_1] = Bitstring32WithCP56Time2a.TimedFactory(),
            [TypeID.M_ME_NA_1] = MeasuredValueNormalized.Factory(TypeID.M_ME_NA_1, 0),
            [TypeID.M_ME_TA_1] = MeasuredValueNormalized.Factory(TypeID.M_ME_TA_1, 3),
            [TypeID.M_ME_TD_1] = MeasuredValueNormalizedWithCP56Time2a.TimedFactory(),
            [TypeID.M_ME_NB_1] = MeasuredValueScaled.Factory(TypeID.M_ME_NB_1, 0),
            [TypeID.M_ME_TB_1] = MeasuredValueScaled.Factory(TypeID.M_ME_TB_1, 3),
            [TypeID.M_ME_TE_1] = MeasuredValueScaledWithCP56Time2a.TimedFactory(),
            [TypeID.M_ME_NC_1] = MeasuredValueShort.Factory(TypeID.M_ME_NC_1, 0),
            [TypeID.M_ME_TC_1] = MeasuredValueShort.Factory(TypeID.M_ME_TC_1, 3),
            [TypeID.M_ME_TF_1] = MeasuredValueShortWithCP56Time2a.TimedFactory(),
            [TypeID.M_IT_NA_1] = IntegratedTotals.Factory(TypeID.M_IT_NA_1, 0),
            [TypeID.M_IT_TA_1] = IntegratedTotals.Factory(TypeID.M_IT_TA_1, 3),
            [TypeID.M_IT_TB_1] = IntegratedTotalsWithCP56Time2a.TimedFactory(),
            [TypeID.C_SC_NA_1] = SingleCommand.Factory(TypeID.C_SC_NA_1, 0),
            [TypeID.C_SC_TA_1] = SingleCommandWithCP56Time2a.TimedFactory(),
            [TypeID.C_DC_NA_1] = DoubleCommand.Factory(TypeID.C_DC_NA_1, 0),
            [TypeID.C_DC_TA_1] = DoubleCommandWithCP56Time2a.TimedFactory(),
            [TypeID.C_RC_NA_1] = StepCommand.Factory(TypeID.C_RC_NA_1, 0),
            [TypeID.C_RC_TA_1] = StepCommandWithCP56Time2a.TimedFactory(),
            [TypeID.C_SE_NA_1] = SetpointCommandNormalized.Factory(TypeID.C_SE_NA_1, 0),
            [TypeID.C_SE_TA_1] = SetpointCommandNormalizedWithCP56Time2a.TimedFactory(),
            [TypeID.C_SE_NB_1] = SetpointCommandScaled.Factory(TypeID.C_SE_NB_1, 0),
            [TypeID.C_SE_TB_1] = SetpointCommandScaledWithCP56Time2a.TimedFactory(),
            [TypeID.C_SE_NC_1] = SetpointCommandShort.Factory(TypeID.C_SE_NC_1, 0),
            [TypeID.C_SE_TC_1] = SetpointCommandShortWithCP56Time2a.TimedFactory(),
            [TypeID.C_BO_NA_1] = Bitstring32Command.Factory(TypeID.C_BO_NA_1, 0),
            [TypeID.C_BO_TA_1] = Bitstring32CommandWithCP56Time2a.TimedFactory(),
            [TypeID.C_IC_NA_1] = InterrogationCommand.Factory(TypeID.C_IC_NA_1, 0),
            [TypeID.C_CI_NA_1] = CounterInterrogationCommand.Factory(TypeID.C_CI_NA_1, 0),
            [TypeID.C_RD_NA_1] = ReadCommand.Factory(TypeID.C_RD_NA_1, 0),
            [TypeID.C_CS_NA_1] = ClockSynchronizationCommand.Factory(TypeID.C_CS_NA_1, 0),
            [TypeID.P_ME_NC_1] = ParameterFloatValue.Factory(TypeID.P_ME_NC_1, 0),
            [TypeID.C_TS_TA_1] = TestCommandWithCP56Time2a.Factory(),
        };

        /// <summary>
        /// The decoder of a type, or null for a type this library does not decode.
        /// </summary>
        public static IPrivateIOFactory Get(TypeID type) => Factories.TryGetValue(type, out var factory) ? factory : null;
    }
}
