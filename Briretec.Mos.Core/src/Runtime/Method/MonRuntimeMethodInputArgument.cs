/*
 * Runtime counterpart for input arguments, whose constructor only passes the creating argument to
 * the base.
 */
using Briretec.Mos.Core.Method;

namespace Briretec.Mos.Core.Runtime.Method {
    public class MonRuntimeMethodInputArgument : MonRuntimeMethodArgument<MonMethodInputArgument,MonMethodInputArgumentPrototype> {
        public MonRuntimeMethodInputArgument(MonMethodInputArgument creator) : base(creator) {
        }
    }
}
