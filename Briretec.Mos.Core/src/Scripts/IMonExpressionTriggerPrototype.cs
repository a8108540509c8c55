using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Core.Scripts
{
    /// <summary>
    /// The prototype of an expression trigger.
    /// </summary>
    public interface IMonExpressionTriggerPrototype : IMonObjectPrototype
    {
    }
}
