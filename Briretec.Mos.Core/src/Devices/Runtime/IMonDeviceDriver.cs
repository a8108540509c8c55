/*
 * Driver contract with paired analysis calls, a lock object and an unsolicited-data flag.
 */
namespace Briretec.Mos.Core.Devices.Runtime
{
    public interface IMonDeviceDriver
    {
        void BeginAnalyze();

        void EndAnalyze();

        object Lock { get; }

        bool HasUnsolicitedData { get; }
    }
}
