namespace Briretec.Mos.Core.DataModel
{
    /// <summary>
    /// One section of the configuration tree: the data a manager is filled from.
    /// </summary>
    public interface IMonObjectTreeManagerInfo
    {
        /// <summary>
        /// Reads the section from the live managers of the context.
        /// </summary>
        void Configure(IMonContext context);
    }
}
