/*
 * Write block for one slice of a tag write job: the values, results and timestamps go to the
 * MonWriteBlock base, while this class keeps the group key, update rate and matching addresses.
 * Completion is handed back to the owning job.
 */
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Briretec.Mos.Core.Devices.Runtime
{
    public sealed class MonTagWriteBlock<TGroupKey, TAddress> : MonWriteBlock, IMonTagWriteBlock
        where TAddress : IMonDataAddressPrototype
    {
        #region Constructors

        public MonTagWriteBlock(
            IMonWriteJob job,
            TGroupKey key,
            uint updateRate,
            MonArrayMiddleman<object> values,
            MonArrayMiddleman<TAddress> addresses,
            MonArrayMiddleman<MonRuntimeValueStatus> results,
            MonArrayMiddleman<DateTime> timestamps
            )
            :base(values, results, timestamps)
        {
            // Required, since InvokeCallback delegates to it.
            _job = job ?? throw new ArgumentNullException(nameof(job));

            Key = key;
            UpdateRate = updateRate;

            Addresses = addresses ?? throw new ArgumentNullException(nameof(addresses));
        }

        #endregion
        #region Public methods

        /// <summary>
        /// Expects at least one address, since First and Last throw on an empty sequence; two or
        /// more addresses print as first...last, e.g. A1...A9.
        /// </summary>
        public override string GetHint() =>
            Addresses.Count == 1
            ? Addresses.First().ToString()
            : $"{Addresses.First()}...{Addresses.Last()}";

        public override void InvokeCallback(IMonRuntimeDeviceBase owner)
        {
            _job.InvokeCallback(owner, false);
        }

        #endregion

        #region Properties

        public override MonWriteBlockKind Kind => MonWriteBlockKind.Tag;

        public TGroupKey Key { get; }
        public uint UpdateRate { get; }
        public MonArrayMiddleman<TAddress> Addresses { get; }
        /// <summary>
        /// The interface view casts each address to the base prototype type lazily on enumeration.
        /// </summary>
        IEnumerable<IMonDataAddressPrototype> IMonTagWriteBlock.Addresses => Addresses.Cast<IMonDataAddressPrototype>();

        #endregion

        #region Private consts, read only & static fields

        private readonly IMonWriteJob _job;

        #endregion
    }
}
