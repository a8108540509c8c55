/*
 * Service told of prototype changes with a context, a possibly null old prototype and a non-null
 * new one.
 */
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Runtime;

namespace Briretec.Mos.Core.Devices.Runtime.Services
{
    public interface IMonPrototypedService<in TPrototype> where TPrototype : IMonObjectPrototype
    {
        void PrototypeChanged(IMonServerContext context, [CanBeNull] TPrototype old, [NotNull] TPrototype @new);
    }
}
