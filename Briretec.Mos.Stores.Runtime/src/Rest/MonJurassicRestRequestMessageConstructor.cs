/*
 * Exposes RestRequestMessage as a script constructor whose instances share one prototype object;
 * each script call of new RestRequestMessage() runs Construct, which returns a fresh message with
 * its own empty headers.
 */
using Jurassic;
using Jurassic.Library;

namespace Briretec.Mos.Stores.Runtime.Rest
{
    public sealed class MonJurassicRestRequestMessageConstructor : ClrFunction
    {
        public MonJurassicRestRequestMessageConstructor(ScriptEngine engine)
            : base(engine.Function.InstancePrototype, "RestRequestMessage", new MonJurassicRestRequestMessageInstance(engine.Object.InstancePrototype))
        {
        }

        [JSConstructorFunction]
        public MonJurassicRestRequestMessageInstance Construct()
        {
            return new MonJurassicRestRequestMessageInstance(InstancePrototype);
        }
    }
}
