using System;
using System.Linq;
using System.Security.Cryptography;

using Jurassic;
using Jurassic.Library;

using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Scripts.Runtime.Jint;
using Briretec.Mos.Core.Stores;
using Briretec.Mos.Core.Tags.Runtime;

namespace Briretec.Mos.Core.Runtime.Scripts.Instances
{
    /// <summary>
    ///     Custom utility instance that is not javascript standard.
    /// </summary>
    public sealed class MonJurassicMosUtils : ObjectInstance
    {
        /// <summary>
        ///     Initialize new <see cref="MonJurassicMosUtils"/> class instance.
        /// </summary>
        /// <param name="engine">Running <see cref="ScriptEngine"/> instance.</param>
        public MonJurassicMosUtils(ScriptEngine engine)
            : base(engine)
        {
            // Initialize.
            this.DoNothing = new MonJurassicDoNothingInstance(engine);

            // Populate methods & fields.
            this.PopulateFunctions();
            // DoNothing is set before population so the exposed property is not null.
            this.PopulateFields();
        }

        /// <summary>
        ///     Get tag value state corresponding to given tag path.
        /// </summary>
        /// <param name="path">Tag path to query value state.</param>
        /// <returns>Value state.</returns>
        [JSFunction(Name = "getTagValueState")]
        public MonJurassicValueStateInstance GetTagValueState(string path)
        {
            // Try tag path.
            MonWeakPath tagPath;
            // A malformed path gives null here, while writeTagValueSync throws for the same input.
            try
            {
                tagPath = MonPathUtils.TransformToTagPath(path);
            }
            catch (ArgumentException)
            {
                // Incorrect path value.
                return null;
            }

            // Try find tag with the path.
            if (!MonRuntimeContext.Instance.TryFindObject(MonRuntimeStateType.Offline, tagPath, out MonRuntimeTag tag))
            {
                // Not found.
                return null;
            }

            // Try value state.
            tag.GetValueState(out MonFinalValueState valueState);

            // Return Mon<XX>StateInstance instead.
            MonJintValueStateInfo state = new MonJintValueStateInfo
            {
                status = (int)valueState.Status,
                time = valueState.UtcTime,
                value = valueState.ActualValue
            };

            // This is a detached copy; setting its value does not write the tag.
            return new MonJurassicValueStateInstance(this.Engine, state);
        }

        /// <summary>
        ///     Write tag value with syncronous interface from givne tag path.
        /// </summary>
        /// <param name="path">Tag path to write value.</param>
        /// <param name="value">Value to write.</param>
        /// <returns>Written value state.</returns>
        [JSFunction(Name = "writeTagValueSync")]
        public MonJurassicValueStateInstance WriteTagValueSync(string path, object value)
        {
            // Check path value.
            if (string.IsNullOrWhiteSpace(path))
            {
                // A write reports failures by throwing, unlike the read methods, which return
                // null.
                throw new ArgumentException("path");
            }

            // Try tag path.
            MonWeakPath tagPath;
            try
            {
                // The conversion's ArgumentException is rethrown so every bad-path case looks the
                // same to the script.
                tagPath = MonPathUtils.TransformToTagPath(path);
            }
            catch (ArgumentException)
            {
                // Incorrect path value.
                throw new ArgumentException("path");
            }

            // Try find tag with the path.
            if (!MonRuntimeContext.Instance.TryFindObject(MonRuntimeStateType.Offline, tagPath, out MonRuntimeTag tag))
            {
                // Not found.
                throw new ArgumentException("path");
            }

            // Write value.
            object convertedValue = MonJurassicUtils.FromJurassic(value);
            // The returned state is the one after the write; the out result is ignored.
            MonFinalValueState written = tag.SyncWriteValue(convertedValue, out _);

            // Ok. Convert status and values.
            MonJintValueStateInfo state = new MonJintValueStateInfo
            {
                status = (int)written.Status,
                time = written.UtcTime,
                value = written.ActualValue
            };

            // The status is the integer value of the written state.
            return new MonJurassicValueStateInstance(this.Engine, state);
        }

        /// <summary>
        ///     Get expression value state corresponding to given expression path.
        /// </summary>
        /// <param name="path">Expression path to query value state.</param>
        /// <returns>Value state.</returns>
        [JSFunction(Name = "getExpressionValueState")]
        public MonJurassicValueStateInstance GetExpressionValueState(string path)
        {
            // Try expression path.
            MonWeakPath expressionPath;
            // Failures give null, the same as getTagValueState.
            try
            {
                 // Expression paths use their own transform, so a tag path is not found here.
                 expressionPath = MonPathUtils.TransformToExpressionPath(path);
            }
            catch (ArgumentException)
            {
                // Incorrect path value.
                return null;
            }

            // Try find expression with the path.
            if (!MonRuntimeContext.Instance.TryFindObject(MonRuntimeStateType.Offline, expressionPath, out MonRuntimeExpression expression))
            {
                // Not found.
                return null;
            }

            // Try value state.
            expression.GetValueState(out MonFinalValueState valueState);

            // Return Mon<XX>StateInstance instead.
            MonJintValueStateInfo state = new MonJintValueStateInfo
            {
                status = (int)valueState.Status,
                time = valueState.UtcTime,
                value = valueState.ActualValue
            };

            // This is a detached copy; changes to it do not affect the expression.
            return new MonJurassicValueStateInstance(this.Engine, state);
        }

        /// <summary>
        ///     Get corresponding device's property value from given device reference path and property name.
        /// </summary>
        /// <param name="groupName">Name of the device group where target device belongs to.</param>
        /// <param name="path">Device ref path to query value state.</param>
        /// <param name="propertyName">Property name on the device.</param>
        /// <returns>Corresponding property's value.</returns>
        /// <remarks>
        ///     Advanced property such as has sub property cannot be out passed as return value.
        /// </remarks>
        [JSFunction(Name = "getDeviceProperty")]
        public object GetDeviceProperty(string groupName, string path, string propertyName)
        {
            // Try device path.
            MonWeakPath devicePath;
            // Both the group and the path are needed to locate the device.
            try
            {
                devicePath = MonPathUtils.TransformToDevicePath(groupName, path);
            }
            catch (ArgumentException)
            {
                // Incorrect path value.
                return null;
            }

            // Try find device with the path.
            if (!MonRuntimeContext.Instance.TryFindObject(MonRuntimeStateType.Offline, devicePath, out IMonRuntimeDeviceBase deviceObject))
            {
                // Not found.
                return null;
            }

            // Try to find property by name.
            MonRuntimeObjectProperty foundProperty = deviceObject.GetProperties().FirstOrDefault(x => x.Name == propertyName);

            // Not found.
            if (foundProperty == null)
            {
                // An unknown name and a property whose value is null both give null.
                return null;
            }

            // Ok. Return value.
            if (foundProperty.ObjectType.IsEnum)
            {
                // Enums are returned as their integer value, which assumes an int-sized underlying
                // type; otherwise the unbox throws.
                return (int)foundProperty.GetActualValue();
            }

            // Other values are returned unconverted, so nested or complex values may not be usable
            // from the script.
            return foundProperty.GetActualValue();
        }

        /// <summary>
        ///     Get corresponding store property value.
        /// </summary>
        /// <param name="name">Store name to query property.</param>
        /// <param name="propertyName">Property name.</param>
        /// <returns>Found corresponding value.</returns>
        [JSFunction(Name = "getStoreProperty")]
        public object GetStoreProperty(string name, string propertyName)
        {
            // Check store name.
            if (string.IsNullOrWhiteSpace(name))
            {
                // An empty name is rejected before any path is built.
                return null;
            }

            // Try find store with the path.
            MonWeakPath storePath = new MonWeakPath(new[]
            {
                new MonWeakPathPoint(MonStoreManager.StoreManagerId, MonObjectType.StoreManager),
                new MonWeakPathPoint(new MonTextId(name), MonObjectType.StoreProvider)
            });

            // The store is located under the fixed store-manager slot and its name id.
            if (!MonRuntimeContext.Instance.TryFindObject(MonRuntimeStateType.Offline, storePath, out Stores.Runtime.IMonRuntimeStoreProvider storeObject))
            {
                // Not found.
                return null;
            }

            // Try to find property by name.
            MonRuntimeObjectProperty foundProperty = storeObject.GetProperties().FirstOrDefault(x => x.Name == propertyName);

            // Not found.
            if (foundProperty == null)
            {
                // An unknown name and a null value both give null.
                return null;
            }

            // Ok. Return value.
            if (foundProperty.ObjectType.IsEnum)
            {
                // Enums are unboxed to int; a different underlying type throws.
                return (int)foundProperty.GetActualValue();
            }

            // The value is returned without conversion.
            return foundProperty.GetActualValue();
        }

        /// <summary>
        /// 	Gets do nothing function class.
        /// </summary>
        [JSProperty(Name = "doNothing")]
        public MonJurassicDoNothingInstance DoNothing { get; }
    }
}
