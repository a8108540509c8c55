/*
 * Property producer: fills a runtime property collection, with a separate call to fix that
 * collection.
 */
using Briretec.Mos.Core.Runtime;

namespace Briretec.Mos.Core.Devices.Runtime.Services
{
    public interface IMonPropertyProducer
    {
        void FillProperties(MonRuntimeObjectPropertyCollection collection);

        void FixPropertyCollection(MonRuntimeObjectPropertyCollection collection);
    }
}
