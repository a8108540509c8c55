using System;
using System.Collections.Generic;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.ObjectModel.Collections;

namespace Briretec.Mos.Core.Devices.Runtime.Obtainers
{
    /// <summary>
    /// информация об адресе - возвращается obtainer'ом для shared подгрупп и автоматического обновления тэгов при изменениях
    /// </summary>
    public class MonObtainerAddressInfo : IMonIndexInfoProvider
    {
        /// <summary>
        /// информация об индексе в SharedGroup.ElementInfos (при удалении тэга выполняется proper backward shift индексов)
        /// </summary>
        public IMonIndexInfo Index { get; set; } = new MonHybridIndexInfo(1U);

        /// <summary>
        /// Constructor
        /// </summary>
        public MonObtainerAddressInfo(IMonDataAddressPrototype address, IEnumerable<IMonSomeTag> tags, uint updateRate)
        {
            // A null address is rejected at once rather than on first use of Address or
            // AddressHash.
            Address = address ?? throw new ArgumentNullException(nameof(address));
            // The hash is taken once here, so the address must not change in a way that alters its
            // hash after construction.
            AddressHash = address.GetHashCode();
            // A null tag sequence yields an empty list; the list is copied, so later changes to
            // the caller's sequence are not seen here.
            Tags = new List<IMonSomeTag>(tags ?? Array.Empty<IMonSomeTag>());
            // Stored as given; zero is not rejected here.
            UpdateRate = updateRate;
        }

        /// <summary>
        /// флаг валидности адреса
        /// </summary>
        public bool IsValid { get; set; }

        /// <summary>
        /// кэш hash code адреса
        /// </summary>
        public int AddressHash { get; }

        /// <summary>
        /// частота обновления адреса
        /// </summary>
        public uint UpdateRate { get; }

        /// <summary>
        /// timestamp в тиках последнего обновления данных этого адреса
        /// </summary>
        public long LastTimestamp { get; set; }

        /// <summary>
        /// низкоуровневый updating handle (must be thread safe)
        /// </summary>
        public object? Handle { get; set; }

        /// <summary>
        /// Utc время загрузки последних валидных данных (даже если upd обновления не происходило)
        /// </summary>
        public DateTime LastTimeUtc { get; set; }

        /// <summary>
        /// obtainer адрес
        /// </summary>
        public IMonDataAddressPrototype Address { get; }

        /// <summary>
        /// все тэги для обновления этого адреса
        /// </summary>
        public List<IMonSomeTag> Tags { get; }
    }
}
