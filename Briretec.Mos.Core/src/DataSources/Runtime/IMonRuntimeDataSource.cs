/*
 * Runtime value container that also reports property changes and exposes an update rate.
 */
using System.ComponentModel;
using Briretec.Mos.Core.Common.Runtime;

namespace Briretec.Mos.Core.DataSources.Runtime
{
    public interface IMonRuntimeDataSource : IMonRuntimeValueContainer, INotifyPropertyChanged
    {
        uint UpdateRate { get; }
    }
}
