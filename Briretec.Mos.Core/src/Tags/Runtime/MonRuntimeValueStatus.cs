/*
 * Runtime value quality: Good, Bad with a specific cause, or Uncertain.
 */
namespace Briretec.Mos.Core.Tags.Runtime
{
    public enum MonRuntimeValueStatus
    {
        /// <summary>
        /// Members count from 0, so Good is the default.
        /// </summary>
        Good,
        Bad,
        BadNoCommunication,
        BadTypeMismatch,
        BadOutOfRange,
        BadWriteNotSupported,
        BadNotReadable,
        BadLicenseExpired,
        BadNotFound,
        Uncertain,
        UncertainInitialValue
    }
}
