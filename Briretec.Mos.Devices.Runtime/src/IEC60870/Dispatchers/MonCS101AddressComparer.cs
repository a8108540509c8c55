/*
 * Orders IEC 60870 address prototypes: nulls first, then by IOA, then by fields that depend on the
 * kind of address when the IOAs match. Control addresses compare ASDU type, Option and SubOption
 * in turn. Monitor addresses compare ASDU type and then the priority that
 * MonIEC60870Utils.GetOptionPriority gives their Option.
 */
using System.Collections.Generic;
using Briretec.Common.Infrastructure.Errors;
using Briretec.Mos.Devices.IEC60870.Addresses;
using Briretec.Mos.Devices.IEC60870.Addresses.Control;
using Briretec.Mos.Devices.IEC60870.Addresses.Monitor;

namespace Briretec.Mos.Devices.Runtime.IEC60870.Dispatchers
{
    public class MonCS101AddressComparer: IComparer<IMonIOADataAddressPrototype>
    {
        /// <summary>
        /// Shared instance; the comparer holds no state.
        /// </summary>
        public static readonly MonCS101AddressComparer Instance = new MonCS101AddressComparer();
        public int Compare(IMonIOADataAddressPrototype x, IMonIOADataAddressPrototype y)
        {
            // Nulls sort before any address, and two nulls are equal.
            if (x is null && y is null)
            {
                return 0;
            }
            if (x is null)
            {
                return -1;
            }
            if (y is null)
            {
                return 1;
            }
            // Example: IOA 5 against IOA 7 returns a negative result here without looking further.
            int result = x.IOA.CompareTo(y.IOA);

            if (result != 0)
            {
                return result;
            }
            if (x is IMonControlDataAddressPrototype xc)
            {
                // Once the IOAs match, y is assumed to be the same kind of address as x.
                IMonControlDataAddressPrototype yc = (IMonControlDataAddressPrototype)y;
                var resultT = xc.ASDUType.CompareTo(yc.ASDUType);
                if (resultT != 0)
                {
                    return resultT;
                }
                var resultO = xc.Option.CompareTo(yc.Option);
                if (resultO != 0)
                {
                    return resultO;
                }

                return xc.SubOption.CompareTo(yc.SubOption);
            }
            if (x is IMonMonitorDataAddressPrototype xm)
            {
                IMonMonitorDataAddressPrototype ym = (IMonMonitorDataAddressPrototype)y;
                var resultT = xm.ASDUType.CompareTo(ym.ASDUType);
                if (resultT != 0)
                {
                    return resultT;
                }

                return MonIEC60870Utils.GetOptionPriority(xm.Option).CompareTo(MonIEC60870Utils.GetOptionPriority(ym.Option));
            }
            // Reached when the IOAs match and x is neither a control nor a monitor address.
            throw new SomethingWentWrongException("Control and monitor addresses together in the same interrogator");
        }
    }
}
