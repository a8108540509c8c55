/*
 * Service with a single parameterless Release call returning nothing.
 */
namespace Briretec.Mos.Core.Devices.Runtime.Services
{
    public interface IMonReleasingService
    {
        void Release();
    }
}
