using System;
using System.Net;
using Briretec.Mos.Core.Devices.Runtime;
using Lextm.SharpSnmpLib.Messaging;

namespace Briretec.Mos.Devices.Runtime.Snmp
{
    /// <summary>
    /// One received trap kept with its sender and its arrival time.
    /// </summary>
    public sealed class MonSnmpTrapItem : MonScanBufferItem
    {
        public MonSnmpTrapItem(IPEndPoint sender, ISnmpMessage message, DateTime arrivalTimeUtc) : base(arrivalTimeUtc)
        {
            Sender = sender;
            Message = message;
        }

        public IPEndPoint Sender { get; }

        public ISnmpMessage Message { get; }
    }
}
