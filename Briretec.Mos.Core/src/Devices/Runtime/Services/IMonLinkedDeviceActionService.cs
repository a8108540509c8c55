/*
 * Service whose DoAction takes an action over runtime sub-devices.
 */
using System;

namespace Briretec.Mos.Core.Devices.Runtime.Services
{
    public interface IMonLinkedDeviceActionService
    {
        void DoAction(Action<IMonRuntimeSubDevice> action);
    }
}
