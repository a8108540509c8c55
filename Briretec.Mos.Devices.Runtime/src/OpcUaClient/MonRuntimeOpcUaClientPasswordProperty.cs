/*
 * Exposes the primary OPC UA device's password as a writable runtime property that never shows the
 * stored value. Reads display a fixed mask, while writes go straight into the creator's Password
 * and require a commit.
 */
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Devices.OpcUaClient;
using Briretec.Mos.Devices.OpcUaClient.Runtime;
using System;

namespace Briretec.Mos.Devices.Runtime.OpcUaClient
{
    public sealed class MonRuntimeOpcUaClientPasswordProperty : MonRuntimeDesignProperty
    {
        private readonly IMonRuntimeObject _runtimeDevice;

        public MonRuntimeOpcUaClientPasswordProperty(IMonRuntimeOpcUaClientPrimaryDevice runtimeDevice)
            : base(runtimeDevice)
        {
            _runtimeDevice = runtimeDevice;
        }

        /// <summary>
        /// Ignores sourceValue, so the real password is never returned through this property.
        /// </summary>
        protected override object ConvertTo(object sourceValue)
        {
            return "(Secret)";
        }

        protected override object ConvertBack(object actualValue)
        {
            return actualValue;
        }

        /// <summary>
        /// Stores the new value as text on the design-time creator reached through the runtime
        /// device, and reports success without further checks.
        /// </summary>
        protected override MonRuntimeValueStatus SetValueCore(object value)
        {
            ((IMonCommonOpcUaClientPrimaryDevice)_runtimeDevice.GetCreator()).Password = value.ToString();
            return MonValueStatus.Success;
        }

        public override string Name => "Password";

        public override bool IsReadOnly => false;

        public override Type ObjectType => typeof(string);

        public override bool CommitIsRequired => true;
    }
}
