/*
 * Edit kinds in declaration order: DELETE is 0, INSERT 1 and EQUAL 2.
 */
namespace Briretec.Mos.Core.Scripts
{
    public enum Operation { DELETE, INSERT, EQUAL }
}
