namespace Briretec.Mos.Core.ObjectModel
{
    /// <summary>
    /// Internal, so only this assembly can recreate or fill objects from a prototype.
    /// </summary>
    internal interface IMonObjectPrototypeInternal : IMonObjectPrototype
    {
        /// <summary>
        /// Creates a new object from the prototype
        /// </summary>
        /// <param name="owner">The owner of the new object</param>
        /// <param name="newId">The identifier of the new object</param>
        /// <param name="options">The instance options</param>
        IMonTrackingObject Recreate(IMonTrackingObject owner, MonIdBase newId, MonInstanceOptions options);

        /// <summary>
        /// Fills the specified object from the prototype
        /// </summary>
        /// <param name="subject">The object to fill</param>
        /// <param name="options">The instance options</param>
        void FillObject(IMonTrackingObject subject, MonInstanceOptions options);
    }
}
