using System.Linq;
using Briretec.Mos.Core.DataModel.Composer;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Devices.IEC60870.Addresses;
using Briretec.Mos.Devices.IEC60870.CS104;
using Briretec.Mos.Tests.Core;
using Briretec.Mos.Tests.CoreRuntime;
using Xunit;

namespace Briretec.Mos.Tests.Devices
{
    /// <summary>
    /// The server saves a device's tags with their addresses and reads them back when it starts.
    /// </summary>
    [Collection(MonTestContext.CollectionName)]
    public class MonIEC60870AddressDataTests
    {
        [Fact]
        public void TagAddressesAreReadBackFromTheData()
        {
            var texts = new[] { "M_IT.300.VALUE", "M_ME_FV.301.VALUE" };
            using var context = MonTestServerContext.Create();
            context.Edit(() =>
            {
                var device = context.DeviceManager.CreateDevice<MonIEC104PrimaryDevice>(new MonTextId("RTU"));
                foreach (var text in texts)
                {
                    var tag = context.TagManager.CreateTag(new MonTextId("T" + text.Substring(0, 4)));
                    tag.Device = device;
                    tag.SetDataAddress(new MonIEC60870DataAddressParser().Parse(text, MonPrototypeSettings.Lite));
                }
            });

            var loaded = MonTestContext.Load(context.GetUid(), context.GetUid(), MonTestContext.ToSlots(MonJsonDataComposer.Server.DecomposeAll(context)));

            Assert.Equal(new[] { "M_IT.300.Value", "M_ME_FV.301.Value" }, loaded.TagManager.Tags.Select(x => x.DataAddress.DisplayText).OrderBy(x => x));
        }
    }
}
