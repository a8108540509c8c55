/*
 * Contract for a connector address model that raises property change notifications and can produce
 * a connector address prototype.
 */
using System.ComponentModel;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Stores.DataConnectors.Addresses;

namespace Briretec.Mos.Administrator.Mvvm.Tags.Addresses.Model
{
    public interface IMonConnectorAddressModel : IMonCommonConnectorAddress, IMonCommonDataAddress, INotifyPropertyChanged
    {
        IMonConnectorAddressPrototype GetAddress();
    }
}
