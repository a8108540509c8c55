/*
 * Trigger prototype holding an interval, which MonExpressionGroupAction passes with the
 * prototype's ID to AddPeriodicTrigger.
 */
using System.ComponentModel;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.Scripts;

namespace Briretec.Mos.Core.GroupActions
{
    [MonObjectMetadata(typeof(MonObjectMetadata), "GroupActionPeriodicTriggerProperties", "GroupActionPeriodicTriggerPropertiesOrder")]
    public class MonGroupActionPeriodicTrigger : MonGroupActionExpressionTrigger, IMonCommonPeriodicTrigger, IMonCommonExpressionTrigger
    {
        /// <summary>
        /// New prototypes start at 1000, and the setter raises no notification when the value is
        /// unchanged.
        /// </summary>
        private uint _interval = 1000u;

        [DisplayName("Interval")]
        public uint Interval
        {
            get => _interval;
            set
            {
                if (value.Equals(_interval))
                {
                    return;
                }

                _interval = value;
                RaisePropertyChanged(nameof(Interval));
            }
        }
    }
}
