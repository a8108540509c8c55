namespace Briretec.Mos.Core.Scripts
{
    /// <summary>
    /// A trigger that runs its expression every Interval milliseconds.
    /// </summary>
    public interface IMonCommonPeriodicTrigger : IMonCommonExpressionTrigger
    {
        uint Interval { get; set; }
    }
}
