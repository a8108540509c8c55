using Briretec.Common.Utils;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Devices.Runtime.Dispatchers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Briretec.Mos.Core.Devices.Runtime.Blocks
{
    /// <summary>
    /// Представляет абстрактный байтовый блок с функционалом адресации.
    /// </summary>
    public abstract class MonByteBlock<TDriverBundle, TDevice, TBaseAddress> : MonAddressBlock<TDriverBundle, TDevice, TBaseAddress> 
        where TDevice : IMonDevicePrototype
        where TBaseAddress : IMonByteBlockDataAddressPrototype
    {
        /// <summary>
        /// An array block never matches any address in IsAddressHit.
        /// </summary>
        private readonly bool _isArrayByteBlock;
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="addresses">Таблица адресов с тегами</param>
        /// <param name="isArrayByteBlock">Блок является массивом</param>
        protected MonByteBlock(IDictionary<TBaseAddress, MonBlockAddressInfo> addresses, bool isArrayByteBlock)
            : base(addresses)
        {
            _isArrayByteBlock = isArrayByteBlock;

            // For an empty block, StartAddress and EndAddress stay 0.
            if (addresses.Any())
            {
                // The bounds are fixed at construction and never widen or narrow, so any change to
                // them needs a new block.
                StartAddress = Addresses.Select(x => (IMonByteBlockDataAddressPrototype)x.Key).Min(x => x.StartAddress);
                EndAddress = Addresses.Select(x => (IMonByteBlockDataAddressPrototype)x.Key).Max(x => x.EndAddress);
            }
        }

        /// <summary>
        /// Провести попадание текущей таблицы
        /// </summary>
        /// <param name="address">Запрашиваемый адрес</param>
        /// <returns>Истина если запрашиваемый адрес попадает в диапазон адресов таблицы</returns>
        public override bool IsAddressHit(TBaseAddress address)
        {
            var byteBlockAddressIntf = (IMonByteBlockDataAddressPrototype)address;

            if (byteBlockAddressIntf == null)
                throw new ArgumentException("address");

            if (_isArrayByteBlock == true)
                return false;

            // Both ends are inclusive. For example, a block spanning 10 to 19 matches an address
            // spanning 12 to 15.
            return StartAddress <= byteBlockAddressIntf.StartAddress && byteBlockAddressIntf.EndAddress <= EndAddress;
        }

        protected override void BeforeRemoveAddressInterceptor(MonDispatcherChangedArgs args)
        {
            base.BeforeRemoveAddressInterceptor(args);

            var addr = args.Address as IMonByteBlockDataAddressPrototype;

            if (addr == null)
            {
                throw new ArgumentException("args");
            }

            // Если удаляется адрес по которому определяется начало блока,
            // а такой только один, то помечаем что необходимо сделать 
            // инициализацию - вычислить начало и конец блоков
            if (addr.StartAddress == StartAddress && Addresses[(TBaseAddress)args.Address].NumberOfAddresses == 1 && Addresses.Select(x => x.Key).Count(x => x.StartAddress == StartAddress) == 1)
            {
                args.InitializationFlag.TurnOn();
            }
            else
                // Если удаляется адрес по которому определяется конец блока,
                // а такой только один, то помечаем что необходимо сделать 
                // инициализацию - вычислить начало и конец блоков
                if (addr.EndAddress == this.EndAddress && Addresses[(TBaseAddress)args.Address].NumberOfAddresses == 1 && Addresses.Select(x => x.Key).Count(x => x.EndAddress == EndAddress) == 1)
                {
                    args.InitializationFlag.TurnOn();
                }

            // Если вычищается последний адрес, то запрашивается инициализация
            if (Addresses.Count == 1)
            {
                // The rebuild flag is only raised here; the bounds are read-only, so they are
                // recomputed by creating new blocks.
                args.InitializationFlag.TurnOn();
            }
        }

        /// <summary>
        /// Get a debug info
        /// </summary>
        /// <param name="blockIndex">Block index</param>
        /// <returns>Debug text</returns>
        public override string GetDebugText(int blockIndex)
        {
            return string.Format("Read [{0}] : StartAddress={1}, EndAddress={2}, Lenght={3}",
                blockIndex, StartAddress, EndAddress, BlockSize);
        }

        /// <summary>
        /// Get a start address of block
        /// </summary>
        public uint StartAddress { get; }

        /// <summary>
        /// Get an end address of block
        /// </summary>
        public uint EndAddress { get; }

        /// <summary>
        /// Get size of block in bytes
        /// </summary>
        public uint BlockSize { get { return (ushort)((EndAddress - StartAddress) + 1); } }
    }
}
