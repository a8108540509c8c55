/*
 * An internal class with only an empty public constructor and no other members.
 */
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core
{
    class MonContextHelper
    {
        public MonContextHelper() { }
    }
}
