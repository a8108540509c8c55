/*
 * Runtime counterpart of a MonMethodOutputArgument, created by that argument's
 * GetRuntimeInstanceImpl, which passes itself to the base.
 */
using Briretec.Mos.Core.Method;

namespace Briretec.Mos.Core.Runtime.Method
{
    public class MonRuntimeMethodOutputArgument: MonRuntimeMethodArgument<MonMethodOutputArgument, MonMethodOutputArgumentPrototype>
    {
        public MonRuntimeMethodOutputArgument(MonMethodOutputArgument creator) 
            : base(creator)
        {
		
        }
    }
}
