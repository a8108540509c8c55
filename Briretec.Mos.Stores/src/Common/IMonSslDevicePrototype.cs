namespace Briretec.Mos.Stores.Common
{
    /// <summary>
    /// The prototype of an SSL device.
    /// </summary>
    public interface IMonSslDevicePrototype : IMonSecureDevicePrototype, IMonCommonSslDriver
    {
    }
}
