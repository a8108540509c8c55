/*
 * Captures a device group as a prototype and rebuilds groups from it. It is built either from a
 * live group or, through the JSON constructor, from the original id, child prototypes and
 * settings. Creating an object from it hands the new id and options to the device manager's
 * CreateGroupInternal.
 */
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.Collections;
using Briretec.Mos.Core.ObjectModel.References;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Utils;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.Devices
{
    public class MonDeviceGroupPrototype :
        MonObjectPrototype<MonDeviceManager, MonDeviceGroup, MonTextId>
    {
        #region Construction

        internal MonDeviceGroupPrototype(
            [NotNull] MonDeviceGroup original,
            MonPrototypeSettings settings
        )
            : base(original, settings)
        {
        }

        /// <summary>
        /// Newtonsoft.Json calls this on deserialization and matches these parameters to JSON
        /// properties by name, so renaming a parameter changes which stored value arrives here.
        /// </summary>
        [JsonConstructor]
        private MonDeviceGroupPrototype(
            MonTextId originalId,
            IMonObjectPrototype[]? childPrototypes,
            MonPrototypeSettings settings
        )
            : base(originalId, childPrototypes, settings)
        {
        }

        #endregion

        #region Overrides

        /// <summary>
        /// The owner builds the group, so the prototype never constructs MonDeviceGroup itself.
        /// </summary>
        protected override MonDeviceGroup CreateObject(
            MonDeviceManager owner,
            MonTextId newId,
            MonInstanceOptions options
        )
        {
            return owner.CreateGroupInternal(newId, options);
        }

        #endregion
    }
}
