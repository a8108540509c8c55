/*
 * A single shared empty value, reachable only through Instance because the constructor is private.
 */
using System.ComponentModel.Design;
using Briretec.Common.Infrastructure;


#region Using Directives


#endregion Using Directives

namespace Briretec.Mos.Core.Utils
{
    public class MonUnit
    {
        public static readonly MonUnit Instance = new MonUnit();

        private MonUnit()
        {
        }
    }
}
