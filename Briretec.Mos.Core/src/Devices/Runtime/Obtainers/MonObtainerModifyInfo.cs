using Briretec.Common.Utils;
using Briretec.Mos.Core.DataAddress;

namespace Briretec.Mos.Core.Devices.Runtime.Obtainers
{
    /// <summary>
    /// информация об изменении в obtainer
    /// </summary>
    public abstract class MonObtainerModifyInfo<TAddress> where TAddress : IMonDataAddressPrototype
    {
        /// <summary>
        /// флаг изменений - кэшируемый, immutable, true
        /// </summary>
        public MonImmutableTrue HasChanges { get; } = new MonImmutableTrue();

        /// <summary>
        /// конструктор
        /// </summary>
        protected MonObtainerModifyInfo(TAddress address, IMonSomeTag tag, MonObtainerAddressInfo info)
        {
            // No argument is null-checked here, so a derived attach or detach record can carry a
            // null tag, address or info.
            Tag = tag;
            // The address is kept with its concrete type, so consumers need no cast back from
            // IMonDataAddressPrototype.
            Address = address;
            // Info is shared with the obtainer's address table, so changes made through it are
            // seen by every record holding it.
            Info = info;
        }

        /// <summary>
        /// тэг
        /// </summary>
        public IMonSomeTag Tag { get; }

        /// <summary>
        /// адрес
        /// </summary>
        public TAddress Address { get; }

        /// <summary>
        /// информация об адресе
        /// </summary>
        public MonObtainerAddressInfo Info { get; }

    }


    /// <summary>
    /// информация об добавлении тэгов в obtainer  
    /// </summary>
    public sealed class MonObtainerAttach<TAddress> : MonObtainerModifyInfo<TAddress> where TAddress : IMonDataAddressPrototype
    {
        /// <summary>
        /// конструктор
        /// </summary>
        public MonObtainerAttach(TAddress address, IMonSomeTag tag, MonObtainerAddressInfo info, bool isFirst) : base(address, tag, info) => IsFirst = isFirst;

        /// <summary>
        /// больше общего кол-ва тэгов существует ровно 1 тэг
        /// </summary>
        public bool IsFirst { get; }
    }


    /// <summary>
    /// информация об удалении тэгов из obtainer  
    /// </summary>
    public sealed class MonObtainerDetach<TAddress> : MonObtainerModifyInfo<TAddress> where TAddress : IMonDataAddressPrototype
    {
        /// <summary>
        /// конструктор
        /// </summary>
        public MonObtainerDetach(TAddress address, IMonSomeTag tag, MonObtainerAddressInfo info, bool isLast) : base(address, tag, info) => IsLast = isLast;

        /// <summary>
        /// после этого удаления не осталось ни одного тэга
        /// </summary>
        public bool IsLast { get; }
    }

}
