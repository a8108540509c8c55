/*
 * Final tag group action. After the changes made by its base classes, it sets each tag's device,
 * update rate, access rights, converter and change trigger when the matching Modify flags are on.
 * Each change sits in its own try block, so a failing change is dropped and the next one still
 * runs.
 */
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.Transactions;

namespace Briretec.Mos.Core.GroupActions
{
    public sealed class MonTagGroupAction : MonHistoryObjectGroupAction<IMonTagGroup, MonTag, MonTagPreparedGroupActionSettings, MonTagGroupActionSettings>
    {
        public override void ModifyItem(MonTag tag, MonTagPreparedGroupActionSettings preparedSettings)
        {
            base.ModifyItem(tag, preparedSettings);

            if (preparedSettings.Settings.ModifyDevice)
            {
                try
                {
                    // The device comes from the prepared settings, where it was resolved once from
                    // DevicePath before traversal, not from the raw settings.
                    MonPropertyCallerInfo.Set(tag, nameof(tag.Device), preparedSettings.Device);
                }
                catch
                {
                    // ignored
                }
            }

            if (preparedSettings.Settings.ModifyUpdateRate)
            {
                try
                {
                    MonPropertyCallerInfo.Set(tag, nameof(tag.UpdateRate), preparedSettings.Settings.UpdateRate);
                }
                catch
                {
                    // ignored
                }
            }

            if (preparedSettings.Settings.ModifyAccessRights)
            {
                try
                {
                    MonPropertyCallerInfo.Set(tag, nameof(tag.AccessRights), preparedSettings.Settings.AccessRights);
                }
                catch
                {
                    // ignored
                }
            }

            if (preparedSettings.Settings.ModifyConverter)
            {
                try
                {
                    // A null prototype means the tag's converter is reset, not replaced.
                    if (preparedSettings.Settings.ConverterPrototype == null)
                    {
                        tag.ResetValueConverter();
                    }
                    else
                    {
                        tag.SetValueConverter(preparedSettings.Settings.ConverterPrototype);
                    }
                }
                catch
                {
                    // ignored
                }
            }

            if (preparedSettings.Settings.ModifyChangeTrigger)
            {
                try
                {
                    MonPropertyCallerInfo.Set(tag, nameof(tag.ChangeTrigger), preparedSettings.Settings.ChangeTrigger);
                }
                catch
                {
                    // ignored
                }
            }
        }
    }
}
