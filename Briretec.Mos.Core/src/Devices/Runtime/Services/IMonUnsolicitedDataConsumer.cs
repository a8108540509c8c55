/*
 * Consumer with a parameterless check for unsolicited data.
 */
namespace Briretec.Mos.Core.Devices.Runtime.Services
{
    public interface IMonUnsolicitedDataConsumer
    {
        void CheckUnsolicitedData();
    }
}
