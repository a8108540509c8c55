/*
 * Models one named, typed column of a columnar address, with a name that must differ from the
 * owner's key field name and from every other column in the owner's collection. Create chooses the
 * generic subclass from the runtime type of a boxed value. The constructor assigns Name before
 * Value, so the name checks run while the object is built, and AsText renders the column as a
 * quoted name, an operator and a literal.
 */
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Stores.DataConnectors.Addresses;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Briretec.Mos.Administrator.Mvvm.Tags.Addresses.Model
{
  public abstract class MonColumnarAddressColumnModelBase : ReactiveObject
  {
    private string _name;
    private readonly MonColumnarAddressModel _owner;

    protected MonColumnarAddressColumnModelBase(MonColumnarAddressModel owner)
    {
      _owner = owner;
    }

    public string Name
    {
      get { return _name; }
      set
      {
        // The checks run in a fixed order, and the field changes and notifies only after all of
        // them pass, so a rejected name leaves the old value in place.
        MonColumnInfo.ThrowOrValidateName(value);
        if (string.Equals(value, _owner.FieldName, StringComparison.Ordinal))
        {
          throw new ArgumentException("The field name (" + _owner.FieldName + ") must not match the key name");
        }
        // The column skips itself by reference, so setting the same name again is not reported as
        // a duplicate. If the owner has no collection yet, no conflict is assumed.
        if (_owner.ColumnSetCollection?.Any(x => !ReferenceEquals(x, this) && string.Equals(value, x.Name, StringComparison.Ordinal)) ?? false)
        {
          throw new ArgumentException("The element with the key (" + value + ") already exists");
        }
        this.RaiseAndSetIfChanged(ref _name, value, nameof(Name));
      }
    }

    public abstract object GetValue();

    public string AsText(MonExpressionDisplayOptions syntax)
    {
      var valueText = MonExpressionValue.ValueToLiteral(GetValue(), syntax);
      // The parts are joined with no extra spacing, so any spaces must come from the syntax
      // options.
      return syntax.StartIdentQuote + Name + syntax.EndIdentQuote + syntax.EqualOperator + valueText;
    }

    public static MonColumnarAddressColumnModelBase Create(MonColumnarAddressModel owner, string name, object value)
    {
      // The match is on the exact runtime type, so a boxed 5 gives the int model and 5L gives the
      // long model. Null and any other type, such as double, throw.
      switch (value)
      {
        case null:
          throw new ArgumentOutOfRangeException(nameof(value));
        case string stringValue:
          return new MonColumnarAddressColumnModel<string>(owner, name, stringValue);
        case long longValue:
          return new MonColumnarAddressColumnModel<long>(owner, name, longValue);
        case int intValue:
          return new MonColumnarAddressColumnModel<int>(owner, name, intValue);
        case bool boolValue:
          return new MonColumnarAddressColumnModel<bool>(owner, name, boolValue);
        default:
          throw new ArgumentOutOfRangeException(nameof(value));
      }
    }
  }

  [MonObjectMetadata(typeof(MonColumnarAddressColumnModel<int>), nameof(DataSetAddressKeyProperties), nameof(DataSetAddressKeyPropertiesOrder))]
  public class MonColumnarAddressColumnModel<T> : MonColumnarAddressColumnModelBase
  {
    private T _value;

    public MonColumnarAddressColumnModel(MonColumnarAddressModel owner, string name, T value) : base(owner)
    {
      // Assigning through the property runs name validation, so a constructor call with a taken
      // name throws before Value is set.
      Name = name;
      Value = value;
    }

    public override object GetValue()
    {
      return Value;
    }

    public T Value
    {
      get { return _value; }
      set { this.RaiseAndSetIfChanged(ref _value, value); }
    }

    /// <summary>
    /// Static fields of a generic class exist separately for each closed type T.
    /// </summary>
    public static readonly Dictionary<string, MonObjectPropertyMetadata> DataSetAddressKeyProperties = new Dictionary<string, MonObjectPropertyMetadata>()
    {
      [nameof(Name)] = new MonObjectPropertyMetadata(true),
      [nameof(Value)] = new MonObjectPropertyMetadata(true),
    };

    public static readonly List<string> DataSetAddressKeyPropertiesOrder = new List<string>()
    {
      nameof(Name),
      nameof(Value),
    };
  }
}
