namespace Briretec.Mos.Core.Scripts
{
    /// <summary>
    /// Marks a trigger that runs its expression when the value of a data source changes; the
    /// trigger and its group-action template each name the source in their own way.
    /// </summary>
    public interface IMonCommonDataTrigger
    {
    }
}
