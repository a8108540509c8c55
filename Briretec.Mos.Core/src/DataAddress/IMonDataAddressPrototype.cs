using System;
using System.ComponentModel;
using Briretec.Mos.Core.ObjectModel;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.DataAddress
{
    public interface IMonDataAddressPrototype : IMonObjectPrototype, ICloneable, IMonCommonDataAddress, INotifyPropertyChanged
    {
        /// <summary>
        /// The supported modes are excluded from JSON. They describe the prototype and are not
        /// stored with it.
        /// </summary>
        [JsonIgnore]
        MonAddressReadModes SupportedReadModes { get; }

        [JsonIgnore]
        MonAddressWriteModes SupportedWriteModes { get; }
    }

    /// <summary>
    /// Both is 3, the bitwise union of FromCache and OnDemand. Test for a single mode with (mode
    /// &amp; FromCache) != 0, because Both never equals either mode on its own.
    /// </summary>
    public enum MonAddressReadModes
    {
        None = 0,
        FromCache = 1,
        OnDemand = 2,
        Both = FromCache | OnDemand,

        // The names the address kinds of the other parts give to these modes: values read into
        // the cache by polling, subscription or events, and values read from the source when asked.
        Cyclic = FromCache,
        Poll = FromCache,
        Polled = FromCache,
        SubscribeOnValueChange = FromCache,
        Event = FromCache,
        Offline = FromCache,
        Current = FromCache,
        Enumerate = FromCache,
        ReadOnDemand = OnDemand,
        OnlyOnRest = OnDemand,
        Synchronous = OnDemand,
        Online = OnDemand,
        IndirectValue = OnDemand,
        Any = Both
    }

    [Flags]
    public enum MonAddressWriteModes
    {
        None = 0,
        Single = 1,
        Batch = 2,
        /// <summary>
        /// All is -1, with every bit set. All &amp; Single and All &amp; Batch are both non-zero,
        /// and any flag added later is also included.
        /// </summary>
        All = -1,

        // The names the address kinds of the other parts give to these modes.
        NotWritable = None,
        OnDemand = Single,
        Synchronous = Single,
        Any = All
    }
}
