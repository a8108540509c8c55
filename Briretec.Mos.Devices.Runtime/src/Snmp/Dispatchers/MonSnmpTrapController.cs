/*
 * Receives SNMP traps pushed by a driver bundle instead of polling. Start attaches the controller
 * to the bundle's trap event, detaches it or moves it to another bundle. The handler keeps only
 * traps whose sender address equals ip and whose community equals community, and queues them in
 * messages. Added and removed tags are forwarded to a single internal block. The V1 and V2
 * subclasses differ only in the event they subscribe to and the trap version they accept.
 */
using System;
using System.Net;
using System.Threading;
using System.Collections.Generic;
using System.Collections.Concurrent;

using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;
using Lextm.SharpSnmpLib.Pipeline;

using Briretec.Mos.Core.Utils;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Blocks;
using Briretec.Mos.Core.Devices.Runtime.Dispatchers;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;

using Briretec.Mos.Devices.Snmp;
using Briretec.Mos.Devices.Snmp.Addresses;

using Briretec.Mos.Devices.Runtime.Snmp.Block;

namespace Briretec.Mos.Devices.Runtime.Snmp.Dispatchers
{
    public abstract class MonSnmpTrapController<TMessageType> 
        : MonDeviceController<MonSnmpTrapBundle, MonSnmpTrapDevicePrototype, MonSnmpTrapDataAddressPrototype, IMonRuntimeDeviceBase, MonScanInfo<MonSnmpTrapBundle, MonSnmpTrapDevicePrototype>>
            where TMessageType : ISnmpMessage
    {

        
        #region Constants
        /// <summary>
        /// Interval in milliseconds kept as a public constant.
        /// </summary>
        public const uint UPDATE_HOST_ADDRESS_INTERVAL_MS = 20000;
        #endregion

        public override bool IsBusy 
        {
            get { return this._isBusy; }
        }

        public override bool IsReady 
        {
            get 
            {
                // A rate of 0 means the controller never reports itself ready.
                if (DispatcherUpdateRate == 0) return false;
                // Ready once the update rate has elapsed since _lastReadTimeStamp, as judged by
                // MonDateTimeUtils.IsTimeTo.
                return MonDateTimeUtils.IsTimeTo (this._lastReadTimeStamp, this.DispatcherUpdateRate);
            }
        }

        public uint DispatcherUpdateRate { 
            get { return this._dispatcherUpdateRate; } 
        }
        readonly uint _dispatcherUpdateRate;

        /// <summary>
        /// One block for all tags; it starts with an empty address map and grows through the add
        /// and remove interceptors.
        /// </summary>
        readonly MonSnmpTrapBlock _block = new MonSnmpTrapBlock (
            new Dictionary<MonSnmpTrapDataAddressPrototype, MonBlockAddressInfo>());

        protected MonSnmpTrapBundle _bundle;
        /// <summary>
        /// Concurrent because the event handler enqueues traps on whatever thread the bundle raises
        /// its event from.
        /// </summary>
        internal readonly ConcurrentQueue <TMessageType> messages = new ConcurrentQueue <TMessageType>();

        protected MonSnmpTrapController (uint dispatcherUpdateRate, IMonRuntimeDeviceBase owner) : base (dispatcherUpdateRate, owner)
        {
            this._dispatcherUpdateRate = dispatcherUpdateRate;
        }

        protected override Func<MonSnmpTrapDataAddressPrototype, bool> CreateAddressValidationFunction (MonDispatcherPrepareArgs<MonSnmpTrapDevicePrototype> args)
        {
            return null;
        }

        /// <summary>
        /// Preparation does nothing for trap controllers.
        /// </summary>
        protected override void PrepareCore(CancellationToken сancellationToken)
        {
        }

        protected override void AddTagInterceptor (MonDispatcherAddArgs args)
        {
            this._block.AddAddress (args);
        }

        protected override void RemoveTagInterceptor (MonDispatcherRemoveArgs args)
        {
            this._block.RemoveAddress (args);
        }
    
        protected override MonRawStateBundle[] ScanValues (MonScanInfo<MonSnmpTrapBundle, MonSnmpTrapDevicePrototype> info)
        {
            throw new NotSupportedException();
        }

        protected bool _isBusy;
        /// <summary>
        /// Traps are compared against this community value in the V1 and V2 handlers.
        /// </summary>
        protected OctetString community;
        protected string host;
        protected int port;
        /// <summary>
        /// Traps are accepted only when the sender address equals this value; while it is null, no
        /// trap passes the filter.
        /// </summary>
        protected IPAddress ip;

        long _lastReadTimeStamp;
        long _lastUpdateIpTimeStamp;
    }

    public class MonSnmpTrapV1Controller : MonSnmpTrapController<TrapV1Message>
    {
        public MonSnmpTrapV1Controller (uint dispatcherUpdateRate, IMonRuntimeDeviceBase owner) 
            : base (dispatcherUpdateRate, owner) { }

        public override void Start (IMonRuntimeDeviceBase device, MonSnmpTrapBundle driverBundle, CancellationToken cancellationToken)
        {
            // Marked busy on every Start call, whatever happens to the bundle afterwards.
            this._isBusy = true;

            // Same bundle again, or null with no bundle held, matches none of the branches, so the
            // handler is never subscribed twice.
            if (this._bundle is null && driverBundle != null) 
            {
                this._bundle = driverBundle;
                this._bundle.TrapV1Revieved += this.DriverBundleOnTrapV1Revieved;
            }
            else if (this._bundle != null && driverBundle is null) 
            {
                this._bundle.TrapV1Revieved -= this.DriverBundleOnTrapV1Revieved;
                this._bundle = null;
            }
            else if (!ReferenceEquals (this._bundle, driverBundle) && this._bundle != null && driverBundle != null) 
            {
                this._bundle.TrapV1Revieved -= this.DriverBundleOnTrapV1Revieved;
                this._bundle = driverBundle;
                this._bundle.TrapV1Revieved += this.DriverBundleOnTrapV1Revieved;
            }
        }

        void DriverBundleOnTrapV1Revieved(object sender, TrapV1MessageReceivedEventArgs eventArgs)
        {
            // A trap from another address, or with a different community, is dropped before it
            // reaches the queue.
            if (!Equals (eventArgs.Sender.Address, this.ip) || eventArgs.TrapV1Message.Community () != this.community) return;
            
            this.messages.Enqueue (eventArgs.TrapV1Message);
        }

        public override bool IsToken (MonSnmpTrapDataAddressPrototype address, uint tagUpdateRate)
        {
            // All three must hold. Example: controller rate 1000 and tag rate 500 gives false, and
            // a Version2 address is rejected here even when the rates match.
            return tagUpdateRate == this.DispatcherUpdateRate &&
                address != null && 
                address.Version == MonSnmpTrapVersion.Version1;
        }
    }

    public class MonSnmpTrapV2Controller : MonSnmpTrapController<TrapV2Message>
    {
        public MonSnmpTrapV2Controller (uint dispatcherUpdateRate, IMonRuntimeDeviceBase owner) 
            : base (dispatcherUpdateRate, owner) { }

        /// <summary>
        /// Follows the same attach, detach and swap cases as the V1 controller, but for the
        /// TrapV2Revieved event.
        /// </summary>
        public override void Start (IMonRuntimeDeviceBase device, MonSnmpTrapBundle driverBundle, CancellationToken cancellationToken)
        {
            this._isBusy = true;

            if (this._bundle is null && driverBundle != null) 
            {
                this._bundle = driverBundle;
                this._bundle.TrapV2Revieved += this.DriverBundleOnTrapV2Revieved;
            }
            else if (this._bundle != null && driverBundle is null) 
            {
                this._bundle.TrapV2Revieved -= this.DriverBundleOnTrapV2Revieved;
                this._bundle = null;
            }
            else if (!ReferenceEquals (this._bundle, driverBundle) && this._bundle != null && driverBundle != null) 
            {
                this._bundle.TrapV2Revieved -= this.DriverBundleOnTrapV2Revieved;
                this._bundle = driverBundle;
                this._bundle.TrapV2Revieved += this.DriverBundleOnTrapV2Revieved;
            }
        }

        void DriverBundleOnTrapV2Revieved(object sender, TrapV2MessageReceivedEventArgs eventArgs)
        {
            // Drops traps whose sender address differs from ip or whose community differs from
            // community; all others are queued for later reading.
            if (!Equals (eventArgs.Sender.Address, this.ip) || eventArgs.TrapV2Message.Community () != this.community) return;
            
            this.messages.Enqueue (eventArgs.TrapV2Message);
        }

        public override bool IsToken (MonSnmpTrapDataAddressPrototype address, uint tagUpdateRate)
        {
            // Accepts only non-null Version2 addresses whose tag update rate equals this
            // controller's rate.
            return tagUpdateRate == this.DispatcherUpdateRate &&
                address != null && 
                address.Version == MonSnmpTrapVersion.Version2;
        }
    }
}
