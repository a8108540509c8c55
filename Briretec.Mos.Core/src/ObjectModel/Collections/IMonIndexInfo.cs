namespace Briretec.Mos.Core.ObjectModel.Collections
{
    /// <summary>
    /// Provides methods for setting and incrementing indices associated with a specific key
    /// </summary>
    public interface IMonIndexInfo
    {
        /// <summary>
        /// Gets an index associated the specified key
        /// </summary>
        /// <param name="key">The key used for indexing</param>
        /// <returns>An item's index represented by the specified key</returns>
        int Get(object key);

        /// <summary>
        /// Associates a specific index to a specific key
        /// </summary>
        /// <param name="key">The key used for indexing</param>
        /// <param name="index">An item's index associated on the specified key</param>
        void Set(object key, int index);

        /// <summary>
        /// Resets an index associated with a specific key 
        /// </summary>
        /// <param name="key">The key used for indexing</param>
        /// <returns>True if reseted an index; otherwise, returns False.</returns>
        bool Reset(object key);

        /// <summary>
        /// Increments indices based on the specified increment value
        /// </summary>
        /// <param name="key">The key which index will be incremented</param>
        /// <param name="value">The increment value</param>
        /// <exception cref="MonInternalErrorException">If couldn't increment index</exception>
        void IncrementIndex(object key, int value);

        /// <summary>
        /// Decrements indices based on the specified decrement value
        /// </summary>
        /// <param name="key">The key which index will be decremented</param>
        /// <param name="value">The decrement value</param>
        /// <exception cref="MonInternalErrorException">If couldn't decrement index</exception>
        void DecrementIndex(object key, int value);
    }
}
