namespace Briretec.Mos.Core.Infrastructure
{
    /// <summary>
    /// Contains generic, immutable and prepared action settings 
    /// </summary>
    public interface IMonPreparedGroupActionSettings<TSettings>
    {
        /// <summary>
        /// Settings exposed after preparation; the interface summary calls them immutable.
        /// </summary>
        TSettings Settings { get; }
        /// <summary>
        /// Prepares the settings against the given context, before Settings is consumed.
        /// </summary>
        void Prepare(IMonContext context);
    }
}
