/*
 * Runtime counterpart of MonRestParameter, built with that parameter as its creator and typed by
 * its prototype and MonRuntimeInfo.
 */
namespace Briretec.Mos.Stores.DataConnectors.Runtime
{
    using System.ComponentModel.Design;
    using Briretec.Common;
    using Briretec.Mos.Core;
    using Briretec.Mos.Core.Transactions;
    using Briretec.Mos.Core.Runtime;
    using Briretec.Mos.Core.Aspects;
    
    
    public class MonRestRequestParameterRuntime  : MonRuntimeObject<MonRestParameter
        , MonRestParameterPrototype, MonRuntimeInfo>
    {
        public MonRestRequestParameterRuntime(MonRestParameter creator) : base(creator)
        {
        }

        /// <summary>
        /// Both hooks are empty, so starting or stopping adds no work beyond what the base class
        /// does.
        /// </summary>
        protected override void RunCore(bool isStarting)
        {
        }
        
        protected override void DeadCore(bool isStopping)
        {
        }
    }
}
