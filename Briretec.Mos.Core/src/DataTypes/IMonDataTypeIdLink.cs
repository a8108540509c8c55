namespace Briretec.Mos.Core.DataTypes
{
    /// <summary>
    /// Marks a value that links to a data type by its name, as the data type of a method argument
    /// does.
    /// </summary>
    public interface IMonDataTypeIdLink
    {
    }
}
