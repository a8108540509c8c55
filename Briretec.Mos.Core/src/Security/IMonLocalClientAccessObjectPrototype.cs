namespace Briretec.Mos.Core.Security
{
    /// <summary>
    /// The prototype of an object with local client permissions; the permission entries travel as
    /// its child prototypes.
    /// </summary>
    public interface IMonLocalClientAccessObjectPrototype : IMonTypedValueObjectPrototype, IMonCommonLocalClientAccessObject
    {
    }
}
