/*
 * A writable bool command property named DemandPoll that sends its value as a command through the
 * owner's write service and blocks until the result arrives.
 */
using Briretec.Common.Utils;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataSources;

namespace Briretec.Mos.Core.Devices.Runtime.Services
{
    public class MonRuntimeDemandPollProperty : MonRuntimeCommandProperty
    {
        #region Ctors

        public MonRuntimeDemandPollProperty(IMonRuntimeObject owner) : base(owner)
        {
        }

        #endregion

        protected override object ConvertTo(object originValue)
        {
            return originValue;
        }

        protected override object ConvertBack(object value)
        {
            return value;
        }

        protected override MonRuntimeValueStatus SetValueCore(object value)
        {
            // Owner must be an IMonRuntimeDeviceBase; any other owner throws InvalidCastException
            // here.
            var designDevice = (IMonRuntimeDeviceBase)Owner;

            MonRuntimeValueStatus status = null;
            var completed =
                new MonWriteJobCompletedCallback<MonCommandWriteJobCompletedArgs>(e => status = e.Results[0]);
            using (var signal = designDevice.GetWriteService<IMonDataAddressPrototype>().ExecuteCommand(completed, value, this))
            {
                // The caller is blocked until the command completes; if no signal is returned,
                // there is no wait.
                signal?.WaitForCompletion();
            }

            return (MonRuntimeValueStatus)status.Meaning;
        }

        public override bool CheckGlobalAccess => false;

        public override string Name => PropertyName;

        public override bool IsReadOnly => false;

        public override System.Type ObjectType => typeof(bool);
        
        public override bool CommitIsRequired => false;

        public override string DisplayName => "Demand Poll";

        public override bool Exclusive => true;

        #region Public constants

        /// <summary>
        /// MonConfigurationService.FixPropertyCollection removes a property with this name when
        /// PollingMode has no GUI editor.
        /// </summary>
        public const string PropertyName = "DemandPoll";

        #endregion
    }
}
