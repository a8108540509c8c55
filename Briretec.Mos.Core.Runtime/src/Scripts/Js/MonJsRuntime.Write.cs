using System;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Scripts.Runtime.Js;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.Tags.Runtime;

namespace Briretec.Mos.Core.Runtime.Scripts.Js
{
    public sealed partial class MonJsRuntime
    {
        /// <summary>
        /// A tag whose device runs and whose address is set gives the record of its block write.
        /// Any other tag is written at once, which fails as the tag's own write does (no device, no
        /// address, not writable); its result, stamped now, goes to results and null is returned.
        /// </summary>
        private MonTagWriteGroupInfo WriteSingleOrGetData(MonRuntimeTag runtimeTag, int destinationIndex, object value,
            DateTime now, MonJsValueState[] results)
        {
            IMonRuntimeDeviceBase device = null;
            var deviceStamp = runtimeTag.KnownCreator.Device?.Stamp;
            if (deviceStamp != null)
            {
                Target.RuntimeContext.TryGetObject(deviceStamp, out device);
            }

            var address = runtimeTag.GetCurrentAddress();

            if (device != null && address != null && runtimeTag.AccessRights.HasFlag(MonTagAccessRights.Write))
            {
                return new MonTagWriteGroupInfo(device, runtimeTag, address, destinationIndex, runtimeTag.UpdateRate, value);
            }

            var state = runtimeTag.WriteValue(value);
            results[destinationIndex] = MonJsValueState.CreateFromClr(state.ActualValue, (int)state.Status, now);

            return null;
        }
    }
}
