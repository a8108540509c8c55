/*
 * Lists the CS101 system commands this runtime names. They cover interrogation, the counter freeze
 * and reset variants, the test procedure and time synchronization.
 */
namespace Briretec.Mos.Devices.Runtime.IEC60870
{
    public enum MonCS101SystemCommandType
    {
        GeneralInterrogation,
        CounterInterrogation,
        FreezeCounters,
        FreezeAndResetCounters,
        ResetCounters,
        TestProcedure,
        TimeSynchronization,
    }
}
