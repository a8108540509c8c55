/*
 * Declares a timer trigger whose one setting is an interval, held in a field and exposed as a
 * property marked in seconds with a minimum and default of 1; one constructor sets the interval
 * itself, while the object-model constructor leaves the field's starting value.
 */
using System.ComponentModel;

using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.Reference;
using System;
using Briretec.Mos.Core.ValueSources;

namespace Briretec.Mos.Core.Scripts
{
    [MonInstance()]
    [MonAspectClass()]
    [MonDataType()]
    [ToolboxItem("Briretec MOS Scripting")]
    public partial class MonPeriodicTrigger : MonTimerTrigger
    {
        /// <summary>
        /// Starts at 1, matching the declared default, so an instance built by the object-model
        /// constructor, which never sets it, has a 1-second interval.
        /// </summary>
        [MonFieldAspect()]
        private uint _interval = 1;
        
        [MonProperty("Interval")]
        [MonPropertyAspect(Attribute=MonPropertyAttributes.Visible | MonPropertyAttributes.DesignModifiable | MonPropertyAttributes.Configurable)]
        [MonSetterValidationAspect()]
        [MonRange("1", MonRangeOption.IncludeMinimum)]
        [MonDefaultValue((uint)1)]
        [MonEngineeringUnits(MonEUnits.Seconds)]
        public uint Interval
        {
            get
            {
                return _interval;
            }
            set
            {
                _interval = value;
            }
        }

        protected MonPeriodicTrigger(IMonContext context, MonTextId id, uint interval, MonInstanceOptions options = MonInstanceOptions.None)
                    : 
                    base(context, id, options)
        {
            // Written to the field after the base constructor has run, so the property setter is
            // not used here.
            this._interval = interval;
        }

        /// <summary>
        /// Special constructor used by Object Model
        /// </summary>
        /// <param name="id"></param>
        /// <param name="objectStamp"></param>
        protected MonPeriodicTrigger(MonTextId id, MonObjectStamp objectStamp)
                    : 
                    base(id, objectStamp)
        {
        }
    }
}
