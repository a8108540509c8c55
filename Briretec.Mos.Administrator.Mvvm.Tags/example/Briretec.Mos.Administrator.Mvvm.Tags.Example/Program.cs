using System;
using Briretec.Mos.Administrator.Mvvm.Tags.Addresses.Model;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Stores.DataConnectors;
using Briretec.Mos.Stores.DataConnectors.Addresses;

namespace Briretec.Mos.Administrator.Mvvm.Tags.Example
{
    /// <summary>
    /// Reads the JSON path address of a REST store connector, edits its path in the address model,
    /// prints what the model's validation says and the address that comes back.
    /// Arguments: the paths to set in turn; by default one the validation refuses, then a valid one.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var prototype = (MonJsonPathDataAddressPrototype)MonConnectorAddressParser.Get(MonConnectorType.Rest)
                .Parse("jpath=\"$.pumps[0]\", jvalue=\"value\", jtime=\"ts\"@Double", MonPrototypeSettings.Deep);
            Console.WriteLine($"Address:  {prototype}");

            var model = new MonJPathAddressModel(prototype);
            model.PropertyChanged += (sender, e) => Console.WriteLine($"Changed:  {e.PropertyName}");

            foreach (var path in args.Length > 0 ? args : new[] { "$.pumps[", "$.pumps[1]" })
            {
                Console.WriteLine($"Path := {path}");
                try
                {
                    model.Path = path;
                    Console.WriteLine("Valid");
                }
                catch (MonValidationException e)
                {
                    Console.WriteLine($"Refused:  {e.Message} (the path stays {model.Path})");
                }
            }

            var address = model.GetAddress();
            Console.WriteLine($"Back:     {address} ({address.GetType().Name})");
        }
    }
}
