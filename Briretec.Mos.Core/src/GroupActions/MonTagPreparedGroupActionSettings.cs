/*
 * Resolves the device path once per group action, for MonTagGroupAction to apply to every tag.
 */
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Core.GroupActions
{
    public class MonTagPreparedGroupActionSettings : MonConverterPreparedGroupActionSettings<MonTagGroupActionSettings>
    {
        public IMonDeviceBase Device { get; private set; }

        public MonTagPreparedGroupActionSettings(MonTagGroupActionSettings settings) : base(settings)
        {
        }

        public override void Prepare(IMonContext context)
        {
            base.Prepare(context);
            if (Settings.ModifyDevice && Settings.DevicePath != null)
            {
                // The cast throws when the path resolves to an object that is not a device; when
                // DevicePath is null, Device is not assigned here.
                Device = (IMonDeviceBase)MonPathUtils.FindIdenticalObject(Settings.DevicePath, context);
            }
        }
    }
}
