/*
 * Holds the qualifier and data type of a connector address as change-notifying properties, copied
 * from a source address when it is built. Subclasses provide GetAddress to produce an address
 * prototype from their state.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Stores.DataConnectors;
using Briretec.Mos.Stores.DataConnectors.Addresses;
using Briretec.Mos.Stores.DataConnectors.Validation;
using ReactiveUI;

namespace Briretec.Mos.Administrator.Mvvm.Tags.Addresses.Model
{
  public abstract class MonConnectorAddressModelBase : ReactiveObject, IMonConnectorAddressModel
  {
    private MonConnectorAddressQualifier _qualifier;
    private MonDataType _dataType;

    protected MonConnectorAddressModelBase(IMonCommonConnectorAddress source)
    {
      // These go through the setters, but nothing can be subscribed yet, so the notifications
      // reach no one.
      Qualifier = source.Qualifier;
      DataType = source.DataType;
    }

    public abstract IMonConnectorAddressPrototype GetAddress();

    public MonConnectorAddressQualifier Qualifier
    {
      get { return _qualifier; }
      set { this.RaiseAndSetIfChanged(ref _qualifier, value); }
    }

    [MonConnectorAddressDataTypeValidation]
    public MonDataType DataType
    {
      get { return _dataType; }
      set { this.RaiseAndSetIfChanged(ref _dataType, value); }
    }

    public bool IsProhibited
    {
      get { throw new NotSupportedException(); }
    }
  }
}
