/*
 * Exposes a device creator's editable settings as runtime properties and keeps them in step with
 * the device prototype. InitializeInstance reflects over the creator's type once and builds the
 * name-to-property map that the other members share, so it must run before PrototypeChanged,
 * FillProperties or FixPropertyCollection. PrototypeChanged copies new prototype values into those
 * properties, FillProperties adds them to a collection, and FixPropertyCollection strips the
 * metadata properties this service did not map.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Utils;

// ReSharper disable PossibleNullReferenceException

namespace Briretec.Mos.Core.Devices.Runtime.Services
{
    public sealed class MonConfigurationService<TDevice> : MonCycleService<TDevice>, IMonPropertyProducer, IMonPrototypedService<TDevice>
         where TDevice : IMonDevicePrototype
    {
        #region Ctors

        public MonConfigurationService(IMonRuntimeDevice<TDevice> owner) : base(owner)
        {
        }

        #endregion

        #region MonRuntimeService<TDeviceProto> implementation

        public override void InitializeInstance()
        {
            base.InitializeInstance();

            var instance = Owner.GetCreator();
            var type = instance.GetType();

            var propertiesMap = MonObjectMetadata.GetPropertiesMap(type, true, out var metaName);
            var descriptors = TypeDescriptor.GetProperties(type);

            // The descriptor count is used as the capacity because it is an upper bound; only the
            // filtered properties are stored.
            _configurationProperties = new Dictionary<string, MonRuntimeObjectProperty>(descriptors.Count);

            foreach ((string propName, var metadata) in propertiesMap)
            {
                // A property qualifies only if its metadata has both a GUI editor and runtime
                // support, and ID is always excluded.
                if (metadata.HasGuiEditor
                    && metadata.HasRuntime
                    && propName != "ID")
                {
                    // The lookup is case-sensitive (ignoreCase false), so it must match the
                    // metadata name exactly.
                    var descriptor = descriptors.Find(propName, false);

                    MonRuntimeObjectProperty property = null;

                    // Custom-editor properties are skipped unless the metadata workaround flag
                    // forces them in.
                    bool withFlag = metadata.EditorOptions != MonGuiEditorOptions.Custom;
                    withFlag |= metadata.IgnoreCustomEditorInConfigurationServiceWorkaround;

                    if (withFlag)
                    {
                        // Only simple property types get a projection; for other types property
                        // stays null and nothing is stored.
                        if (MonReflectionUtils.IsSimple(descriptor.PropertyType))
                        {
                            var accessor = instance.GetType().GetProperty(descriptor.Name);
                            property = Owner.CreateDesignPropertyProjection(accessor, metadata);
                        }
                    }

                    if (property != null)
                    {
                        _configurationProperties.Add(descriptor.Name, property);
                    }
                }
            }
        }

        public void PrototypeChanged(IMonServerContext context, TDevice old, TDevice @new)
        {
            foreach ((string propName, var property) in _configurationProperties)
            {
                // The value is read by the stored name from the new prototype; the old prototype
                // is not consulted.
                var newValue = MonPropertyAccessorUtils.GetPropertyValue(@new, propName);
                property.UpdateValue(newValue);
            }
        }

        public void FillProperties(MonRuntimeObjectPropertyCollection collection)
        {
            foreach ((_, var prop) in _configurationProperties)
            {
                // Entries already in the collection win, so a configuration property with the same
                // name is not added twice.
                if (!collection.Contains(prop.Name))
                {
                    collection.Add(prop);
                }
            }
        }

        public void FixPropertyCollection(MonRuntimeObjectPropertyCollection collection)
        {
            var propertiesMap = MonObjectMetadata.GetPropertiesMap(Owner.GetCreator().GetType(), true, out var metaName);

            foreach ((string propName, var metadata) in propertiesMap)
            {
                // Removal uses the metadata alias when one is set, so a property keyed by its own
                // name is removed under its alias; ID always stays.
                if (!_configurationProperties.ContainsKey(propName))
                {
                    var aliasProp = metadata.AliasPascal ?? propName;

                    if (aliasProp != "ID")
                    {
                        if (collection.Contains(aliasProp))
                        {
                            collection.Remove(aliasProp);
                        }
                    }
                }
            }

            if (collection.Contains("DemandPoll"))
            {
                // DemandPoll is dropped only when PollingMode metadata exists and has no GUI
                // editor; if there is no PollingMode metadata, DemandPoll stays.
                if (propertiesMap.TryGetValue("PollingMode", out var pollingModeMetadata) && !pollingModeMetadata.HasGuiEditor)
                {
                    collection.Remove("DemandPoll");
                }
            }
        }

        #endregion

        #region Private Fields

        private Dictionary<string, MonRuntimeObjectProperty> _configurationProperties;

        #endregion
    }
}
