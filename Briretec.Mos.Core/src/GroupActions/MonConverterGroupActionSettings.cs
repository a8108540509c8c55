/*
 * Settings base for group actions that can replace or reset a value converter on items.
 * ModifyConverter turns the change on, and ConverterPrototype holds the converter to apply; in
 * MonTagGroupAction a null prototype means reset. CanPerform extends the base check so that a
 * converter change on its own is enough to perform the action.
 */
using System.ComponentModel;
using Briretec.Mos.Core.Converters;
using Briretec.Mos.Core.Metadata;

namespace Briretec.Mos.Core.GroupActions
{
    [MonObjectMetadata(typeof(MonObjectMetadata), "ConverterGroupActionSettingsProperties", null)]
    public abstract class MonConverterGroupActionSettings : MonClientPermissionGroupActionSettings, IMonValueConverterGroupActionSettings
    {
        private bool _modifyConverter;

        [Category("General")]
        [DisplayName("Modify \"Converter\"")]
        public bool ModifyConverter
        {
            get => _modifyConverter;
            // Raises the change notification on every assignment, even when the value is
            // unchanged.
            set
            {
                _modifyConverter = value;
                RaisePropertyChanged(nameof(ModifyConverter));
            }
        }

        private IMonValueConverterPrototype? _converterPrototype;

        [Category("General")]
        public IMonValueConverterPrototype? ConverterPrototype
        {
            get => _converterPrototype;
            set
            {
                _converterPrototype = value;
                RaisePropertyChanged(nameof(ConverterPrototype));
            }
        }

        public override bool CanPerform()
        {
            if (ModifyConverter)
            {
                return true;
            }

            return base.CanPerform();
        }
    }
}
