/*
 * Captures a tag's settings as a serializable snapshot and later builds a new tag from it under a
 * tag group or a tag manager. The first constructor copies update rate, access rights, comment and
 * change trigger from a live tag, plus a weak device path in Deep mode. The JSON constructor
 * rebuilds the snapshot from serialized fields. CreateObject has the owner make the empty tag,
 * then Fill applies the base data, resolves the device path in the new tag's context and copies
 * the stored values. Data address and converter settings travel as child prototypes.
 */
using System.Linq;
using Briretec.Mos.Core.Common;
using Briretec.Mos.Core.Common.History;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.ObjectModel;
using Newtonsoft.Json;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Security;


namespace Briretec.Mos.Core.Tags
{
    public sealed class MonTagPrototype : MonHistoryObjectPrototype<IMonTagGroup, MonTag, MonTextId>, IMonTagPrototype, IMonCommonTag
    {
        internal MonTagPrototype([NotNull] MonTag original, MonPrototypeSettings settings)
            : base(original, settings)
        {
            // The device link is stored only in Deep mode and only when a device is set;
            // otherwise DevicePath stays null and Fill leaves the new tag's device untouched.
            if (settings.Mode == MonPrototypeMode.Deep && original.Device != null)
                this.DevicePath = MonPathUtils.GetObjectWeakPath(original.Device);

            UpdateRate = original.UpdateRate;
            AccessRights = original.AccessRights;
            Comment = original.Comment;
            ChangeTrigger = original.ChangeTrigger;
        }

        [JsonConstructor]
        private MonTagPrototype(MonTextId originalId, IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings, 
            MonWeakPath devicePath, uint updateRate, MonTagAccessRights accessRights, string comment)
            : base(originalId, childPrototypes, settings)
        {
            this.DevicePath = devicePath;
            UpdateRate = updateRate;
            AccessRights = accessRights;
            Comment = comment;
        }

        /// <summary>
        /// Only these two owner types can create tags; any other IMonTagGroup implementation throws
        /// ArgumentException with the text "owner".
        /// </summary>
        protected override MonTag CreateObject(IMonTagGroup owner, MonTextId newId, MonInstanceOptions options)
        {
            switch (owner)
            {
                case MonTagGroup ownerTagGroup: return ownerTagGroup.CreateTag(newId, options);
                case MonTagManager ownerTagManager: return ownerTagManager.CreateTag(newId, options);
                default:
                    throw new System.ArgumentException("owner");
            }
        }

        /// <summary>
        /// base.Fill runs before the tag-specific values below are copied onto the new tag.
        /// </summary>
        protected override void Fill(MonTag newObject)
        {
            base.Fill(newObject);

            if (this.DevicePath != null)
            {
                // The device is looked up by weak path in the new tag's own context, so a copy in
                // another context binds to that context's matching device; the lookup result is
                // assigned as returned.
                IMonDeviceBase device = MonPathUtils.FindSimilarObject<IMonDeviceBase>(DevicePath, newObject.Context);
                newObject.Device = device;
            }

            newObject.UpdateRate = UpdateRate;
            newObject.AccessRights = AccessRights;
            newObject.Comment = Comment;
            newObject.ChangeTrigger = ChangeTrigger;

        }

        public sealed override bool IsRequired => false;

        #region Child prototypes

        /// <summary>
        /// Both child lookups return null when ChildPrototypes is null or holds no prototype of
        /// that type, and take the first match when several exist.
        /// </summary>
        [JsonIgnore]
        public IMonDataAddressPrototype DataAddressPrototype => ChildPrototypes?.OfType<IMonDataAddressPrototype>().FirstOrDefault();

        [JsonIgnore]
        public Converters.IMonValueConverterPrototype ConverterPrototype => ChildPrototypes?.OfType<Converters.IMonValueConverterPrototype>().FirstOrDefault();

        #endregion

        /// <summary>
        /// Serialized under the short name Dev; a null value means Fill leaves the new tag's device
        /// unchanged.
        /// </summary>
        [CanBeNull]
        [JsonProperty(PropertyName = "Dev")]
        public MonWeakPath DevicePath
        {
            get => _devicePath;
            set => _devicePath = value;
        }
        private MonWeakPath _devicePath;

        public uint UpdateRate
        {
            get => _updateRate;
            set => _updateRate = value;
        }
        private uint _updateRate;

        public MonTagAccessRights AccessRights
        {
            get => _accessRights;
            set => _accessRights = value;
        }
        private MonTagAccessRights _accessRights;

        public string Comment
        {
            get => _comment;
            set => _comment = value;
        }
        private string _comment;

        public MonChangeTrigger ChangeTrigger
        {
            get => _changeTrigger;
            set => _changeTrigger = value;
        }
        private MonChangeTrigger _changeTrigger;
    }
}
