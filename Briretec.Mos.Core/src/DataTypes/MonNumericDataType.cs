/*
 * Abstract base for numeric data types that passes the type name to MonDataType.
 */
namespace Briretec.Mos.Core.DataTypes
{
    public abstract class MonNumericDataType : MonDataType
    {
        protected MonNumericDataType(string name) : base(name)
        {
        }
    }
}
