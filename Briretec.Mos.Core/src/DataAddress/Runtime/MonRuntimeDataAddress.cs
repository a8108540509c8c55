using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Runtime;

namespace Briretec.Mos.Core.DataAddress.Runtime
{
    /// <summary>Holds the logical runtime representation of a <see cref="MonDataAddress{TDataAddressPrototype}"/>.</summary>
    /// <seealso cref="Briretec.Mos.Core.Runtime.MonRuntimeObject{IMonDataAddressBase, IMonDataAddressPrototype, MonRuntimeInfo}"/>
    public sealed class MonRuntimeDataAddress : MonRuntimeObject<IMonDataAddressBase, IMonDataAddressPrototype, MonRuntimeInfo>
    {
        #region Constructor

        /// <summary>Initializes a new instance of the <see cref="MonRuntimeDataAddress"/> class.</summary>
        /// <param name="creator">The data address creating this runtime instance.</param>
        internal MonRuntimeDataAddress([NotNull] IMonDataAddressBase creator) : base(creator)
        {
        }

        #endregion

        #region Methods

        /// <summary>Runs the core functionality involved when starting the tag.</summary>
        protected override void RunCore(bool isStarting)
        {
        }

        /// <summary>Runs the core functionality involved when stopping the tag.</summary>
        protected override void DeadCore(bool isStopping)
        {
        }

        #endregion
    }
}
