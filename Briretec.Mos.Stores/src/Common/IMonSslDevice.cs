namespace Briretec.Mos.Stores.Common
{
    /// <summary>
    /// A secure device that can talk over SSL.
    /// </summary>
    public interface IMonSslDevice : IMonSecureDevice, IMonCommonSslDriver
    {
    }
}
