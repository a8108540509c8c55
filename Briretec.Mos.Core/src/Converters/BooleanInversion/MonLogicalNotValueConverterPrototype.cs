/*
 * Serializable prototype of the NOT converter, built either from an existing converter or by
 * Json.NET with no child prototypes. It recreates a converter by asking the owner to install one
 * through IMonValueConverterOwnerInternal.
 */
using System;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.Converters.BooleanInversion
{
    public class MonLogicalNotValueConverterPrototype : MonValueConverterPrototype<MonLogicalNotValueConverter>, IMonCommonLogicalNotValueConverter
    {
        internal MonLogicalNotValueConverterPrototype([NotNull] MonLogicalNotValueConverter original, MonPrototypeSettings settings)
            : base(original, settings)
        {
        }

        [JsonConstructor]
        public MonLogicalNotValueConverterPrototype(MonPrototypeSettings settings)
            : base(Array.Empty<IMonObjectPrototype>(), settings)
        {
        }

        protected override MonLogicalNotValueConverter CreateObject(IMonValueConverterOwner owner, MonSingleId newId, MonInstanceOptions options)
        {
            // The owner must implement IMonValueConverterOwnerInternal or the cast throws
            // InvalidCastException, and newId is not passed on.
            return ((IMonValueConverterOwnerInternal) owner).SetValueConverterInternal<MonLogicalNotValueConverter>(options);
        }

        public override string DisplayText
        {
            get { return MonLogicalNotValueConverter.GetDisplayText(this); }
        }
    }
}
