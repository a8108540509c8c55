/*
 * Trigger prototype that names a tag by path; MonExpressionGroupAction resolves the path in each
 * expression's context and adds a data trigger with the prototype's ID.
 */
using System.ComponentModel;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Scripts;

namespace Briretec.Mos.Core.GroupActions
{
    [MonObjectMetadata(typeof(MonObjectMetadata), "GroupActionExpressionDataTriggerProperties", "GroupActionExpressionDataTriggerPropertiesOrder")]
    public class MonGroupActionExpressionDataTrigger : MonGroupActionExpressionTrigger, IMonCommonDataTrigger, IMonCommonExpressionTrigger
    {
        private MonWeakPath? _source;

        [DisplayName("Data Source")]
        public MonWeakPath? Source
        {
            get => _source;
            set
            {
                // Equal values return early, so no change notification is raised for them.
                if (Equals(value, _source))
                {
                    return;
                }

                _source = value!;
                RaisePropertyChanged(nameof(Source));
            }
        }
    }
}
