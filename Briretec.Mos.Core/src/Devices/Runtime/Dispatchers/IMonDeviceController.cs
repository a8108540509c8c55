using System;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Tags;

namespace Briretec.Mos.Core.Devices.Runtime.Dispatchers
{
    /// <summary>
    /// Defines the base methods and properties of the runtime controllers.
    /// </summary>
    /// <typeparam name="TDriverBundle">The type of the driver bundle.</typeparam>
    /// <typeparam name="TPrototype">The type of device prototype.</typeparam>
    /// <typeparam name="TBaseAddress">The type of the address.</typeparam>
    /// <typeparam name="TRuntimeDevice">The type of runtime device.</typeparam> 
    public interface IMonDeviceController<TDriverBundle, TPrototype, TBaseAddress, out TRuntimeDevice, TScan> : IMonDeviceControllerBase 
        where TPrototype : IMonDevicePrototype
        where TBaseAddress : IMonDataAddressPrototype
        where TRuntimeDevice :IMonRuntimeDeviceBase
        where TScan:MonScanInfo<TDriverBundle, TPrototype>
    {
        /// <summary>
        /// Prepares the if required.
        /// </summary>
        /// <param name="args">The prepare arguments.</param>
        void PrepareIfRequired(MonDispatcherPrepareArgs<TPrototype> args);


        /// <summary>
        /// Adds the tag.
        /// </summary>
        /// <param name="address">The tag address.</param>
        /// <param name="tag">The tag to add.</param>
        void AddTag(TBaseAddress address,  IMonSomeTag tag);
 

        /// <summary>
        /// Removes the tag.
        /// </summary>
        /// <param name="address">The address of the tag.</param>
        /// <param name="tag">The tag to remove.</param>
        void RemoveTag(TBaseAddress address, IMonSomeTag tag);

        /// <summary>
        /// Takes the device prototype arguments for inspection; the contract places no ordering
        /// rule on it.
        /// </summary>
        void InspectDevice(MonInspectDeviceArgs<TPrototype> args);


        /// <summary>
        /// Prepares this instance for reading and writing.
        /// </summary>
        /// <param name="pargs">The processing arguments.</param>
        void BeginProcessing(MonControllerProcessingArgs<TPrototype,  TDriverBundle> pargs);

        /// <summary>
        /// Starts the specified driver bundle.
        /// </summary>
        /// <param name="driverBundle">The driver bundle.</param>
        void Start(IMonRuntimeDeviceBase device, TDriverBundle driverBundle, System.Threading.CancellationToken cancellationToken);

        /// <summary>
        /// Ends the proccess.
        /// </summary>
        void EndProccess();

        /// <summary>
        /// Determines whether the address tag update rate is token.
        /// </summary>
        /// <param name="address">The address.</param>
        /// <param name="tagUpdateRate">The tag update rate.</param>
        /// <returns>
        /// true if the address is token; otherwise, false.
        /// </returns>
        bool IsToken(TBaseAddress address, uint tagUpdateRate);

        /// <summary>
        /// Resets this instance.
        /// </summary>
        void Reset();

        /// <summary>
        /// Receives scan info typed to the same driver bundle and prototype as this controller, as
        /// the TScan constraint requires.
        /// </summary>
        void  ScanBundle(TScan info);
        /// <summary>
        /// Covariant, so a controller can be used where a more general runtime device type is
        /// expected.
        /// </summary>
        TRuntimeDevice Owner { get; }
        /// <summary>
        /// Gets list of valid addresses with info.
        /// </summary>
        Tuple<TBaseAddress, MonDispatcherAddressInfo>[] ValidAddressesWithInfo { get; }

        /// <summary>
        /// Determines whether this instance requeres intiallize.
        /// </summary>
        bool InitializationIsRequired { get; }



        /// <summary>
        /// Determines whether this instance is busy with processing.
        /// </summary>
        bool IsBusy { get; }

        /// <summary>
        /// Determines whether this instance is ready to processing.
        /// </summary>
        bool IsReady { get; }

        /// <summary>
        /// Determines whethe the address collections is empty.
        /// </summary>
        bool IsEmpty { get; }
    }
}
