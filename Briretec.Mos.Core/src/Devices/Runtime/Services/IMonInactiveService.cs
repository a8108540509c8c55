/*
 * Service with one inactive action, taking nothing and returning nothing.
 */
namespace Briretec.Mos.Core.Devices.Runtime.Services
{
    public interface IMonInactiveService
    {
        void InactiveAction();
    }
}
