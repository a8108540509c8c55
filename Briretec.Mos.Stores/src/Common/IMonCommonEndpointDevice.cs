using Briretec.Mos.Core.Devices;

namespace Briretec.Mos.Stores.Common
{
   /// <summary>
   /// Represents an endpoint device used to transfer or save data.
   /// </summary>
   public interface IMonCommonEndpointDevice : IMonCommonDevice
   {
      /// <summary>
      /// The address of the endpoint device.
      /// </summary>
      string Host { get; set; }

      /// <summary>
      /// The port number of the endpoint device.
      /// </summary>
      int Port { get; set; }
   }
}
