/*
 * Carries the common address that a CS104 wait or write request is tied to.
 */
namespace Briretec.Mos.Devices.Runtime.IEC60870
{
    public class MonCS104AwaitParameter
    {
        public MonCS104AwaitParameter(int commonAddress)
        {
            CommonAddress = commonAddress;
        }

        public int CommonAddress { get; }
    }
}
