/*
 * Producer of an asynchronous special action driven by a parameter object.
 */
using System.Threading.Tasks;

namespace Briretec.Mos.Core.Devices.Runtime.Services
{
    public interface IMonSpecialActionProducer
    {
        Task SpecialActionAsync(MonSpecialActionParameters @params);
    }
}
