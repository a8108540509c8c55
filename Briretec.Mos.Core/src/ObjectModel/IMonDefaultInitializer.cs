namespace Briretec.Mos.Core.ObjectModel
{
    /// <summary>
    /// Initializes an object with default values
    /// </summary>
    public interface IMonDefaultInitializer
    {
        /// <summary>
        /// Sets default values
        /// </summary>
        void SetDefaults();
    }
}
