/*
 * Bridges scripts to the running MOS object graph. Script-supplied paths become weak paths, which
 * are looked up in the target's runtime context to read or write tags, expressions, devices and
 * stores. The value and property getters return null when a path cannot be parsed or the object is
 * missing, while the setters and DemandPoll throw instead. CommitChanges commits the change
 * tracker of the context behind the tag manager. The remaining members cover logging, sleeping and
 * OPC UA status-code tests.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Briretec.Common.Utils;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Stores;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.Runtime.Properties;
using Briretec.Mos.Core.Scripts.Runtime;
using Briretec.Mos.Core.Scripts.Runtime.Js;
using Briretec.Mos.Core.Tags.Runtime;
using Opc.Ua;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Stores.Runtime;

namespace Briretec.Mos.Core.Runtime.Scripts.Js
{
	/// <summary>
	/// The 'MonJsMosUtils' class is the bridge for methods that needs to interact with the back-end of the MOS.
	/// (e.g. read/write tags and devices)
	/// </summary>
	/// <seealso cref="Briretec.Mos.Core.Scripts.Runtime.Js.MonJsDependingObject" />
	public sealed class MonJsMosUtils : MonJsDependingObject
    {
        public MonJsMosUtils(IMonRuntimeObject target) : base(target)
        {
            // One instance is created per utils object and handed out through the DoNothing
            // property.
            DoNothing = new MonJsDoNothing();
        }

        public MonJsValueState GetTagValueState(string path)
        {
            MonWeakPath weakPath;
            try
            {
                // A path that cannot be parsed returns null, the same as an unknown tag, instead
                // of throwing.
                weakPath = MonPathUtils.TransformToTagPath(path, true);
            }
            catch (ArgumentException)
            {
                return null;
            }

            if (!Target.RuntimeContext.TryFindObject<MonRuntimeTag>(weakPath, out var tag))
                return null;

            tag.GetValueState(out var state);
            
            // Array values call CheckAvailability for the scripts/Arrays license with this
            // expression's id before the state is returned.
            if (state.ActualValue is IList)
            {
                Target.RuntimeContext.LicenseManager.CheckAvailability("scripts", "Arrays", GetExpressionId());
            }

            return MonJsValueState.CreateFromClr(state);
        }

        public MonJsValueState WriteTagValueSync(string path, object value)
        {
            // The array license check runs first, ahead of any path validation.
            if (value is IList)
            {
                Target.RuntimeContext.LicenseManager.CheckAvailability("scripts", "Arrays", GetExpressionId());
            }
            
            // A blank path, a parse failure and an unknown tag all surface as ArgumentException
            // here, unlike the read methods, which return null.
            if (string.IsNullOrWhiteSpace(path))
                throw new ArgumentException(nameof(path));

            MonWeakPath weakPath;
            try
            {
                weakPath = MonPathUtils.TransformToTagPath(path, true);
            }
            catch (ArgumentException)
            {
                throw new ArgumentException(nameof(path));
            }

            if (!Target.RuntimeContext.TryFindObject<MonRuntimeTag>(weakPath, out var tag))
                throw new ArgumentException(nameof(path));
             
            // The state produced by the write itself is what goes back to the script.
            return MonJsValueState.CreateFromClr(tag.WriteValue(value));
        }

        public MonJsValueState GetExpressionValueState(string path)
        {
            MonWeakPath weakPath;
            try
            {
                weakPath = MonPathUtils.TransformToExpressionPath(path);
            }
            catch (ArgumentException)
            {
                return null;
            }

            if (!Target.RuntimeContext.TryFindObject<MonRuntimeExpression>(weakPath, out var expr))
                return null;

            expr.GetValueState(out var state);

            return MonJsValueState.CreateFromClr(state);
        }
        
        /// <summary>
        /// Takes the first property whose name matches exactly (case-sensitive); a missing name
        /// gives null. Enum values are cast to int so that scripts receive a plain number.
        /// </summary>
        private object GetPropertyValueHelper(IEnumerable<MonRuntimeObjectProperty> properties, string propertyName)
        {
            var property = properties.FirstOrDefault(x => x.Name == propertyName);

            if (property == null)
                return null;

            if (property.ObjectType.IsEnum) // handle enums
                return (int)property.GetActualValue();

            return property.GetActualValue();
        }

        public object GetDeviceProperty(string groupName, string path, string propertyName)
        {
            MonWeakPath wpath;
            try
            {
                wpath = MonPathUtils.TransformToDevicePath(groupName, path);
            }
            catch (ArgumentException)
            {
                return null;
            }
            
            if (!Target.RuntimeContext.TryFindObject<IMonRuntimeDeviceBase>(wpath, out var device))
                return null;

            var props = device.GetProperties();
            return GetPropertyValueHelper(props, propertyName);
        }

        /// <summary>
        /// Stores are addressed by a two-point path: the store manager, then the provider with the
        /// given name. Blank names return null before any lookup.
        /// </summary>
        public object GetStoreProperty(string name, string propertyName)
        {
            if (string.IsNullOrWhiteSpace(name))
                return null;
            
            var wpath = new MonWeakPath(new[]
            {
                new MonWeakPathPoint(MonStoreManager.StoreManagerId, MonObjectType.StoreManager),
                new MonWeakPathPoint(new MonTextId(name), MonObjectType.StoreProvider)
            });

            if (!Target.RuntimeContext.TryFindObject<IMonRuntimeStoreProvider>(wpath, out var store))
                return null;

            var props = store.GetProperties();
            return GetPropertyValueHelper(props, propertyName);
        }

        public object GetTagProperty(string path, string propertyName)
        {
            MonWeakPath wpath;
            try
            {
                wpath = MonPathUtils.TransformToTagPath(path, true);
            }
            catch (ArgumentException)
            {
                return null;
            }
            
            if (!Target.RuntimeContext.TryFindObject<MonRuntimeTag>(wpath, out var tag))
                return null;

            var props = tag.GetProperties();
            return GetPropertyValueHelper(props, propertyName);
        }

        /// <summary>
        /// Unlike the getter helper, a missing property throws here. The out result of SetValue is
        /// discarded.
        /// </summary>
        void SetPropertyValueHelper(IEnumerable<MonRuntimeObjectProperty> properties, string propertyName, object value)
        {
            var property = properties.FirstOrDefault(x => x.Name == propertyName);
            
            if (property == null)
                throw new ArgumentException(string.Format(Resources.Error_MonJurassicMosUtils_SetDeviceProperty_Property___0___not_found, propertyName));

            property.SetValue(value, out _);
        }
  
        [MonJsLicensedMember("adv-feat", "Advanced-Config")]
        public void SetDeviceProperty(string groupName, string path, string propertyName, object jsValue)
        {
            // There is no try/catch here, so an exception from TransformToDevicePath reaches the
            // script unchanged.
            var wpath = MonPathUtils.TransformToDevicePath(groupName, path);
            if (!Target.RuntimeContext.TryFindObject<IMonRuntimeDeviceBase>(wpath, out var device))
                throw new ArgumentException(string.Format(Resources.Error_MonJurassicMosUtils_SetDeviceProperty_Target_device___0___not_found, groupName + "." + path));

            var props = device.GetProperties();
            SetPropertyValueHelper(props, propertyName, jsValue);
        }

        [MonJsLicensedMember("adv-feat", "Advanced-Config")]
        public void SetStoreProperty(string name, string propertyName, object jsValue)
        {
            var wpath = new MonWeakPath(new[]
            {
                new MonWeakPathPoint(MonStoreManager.StoreManagerId, MonObjectType.StoreManager),
                new MonWeakPathPoint(new MonTextId(name), MonObjectType.StoreProvider)
            });
            
            if (!Target.RuntimeContext.TryFindObject<IMonRuntimeStoreProvider>(wpath, out var store))
                throw new ArgumentException(string.Format(Resources.Error_MonJurassicMosUtils_SetStoreProperty_Target_store___0___not_found, name));

            var props = store.GetProperties();
            SetPropertyValueHelper(props, propertyName, jsValue);
        }

        [MonJsLicensedMember("adv-feat", "Advanced-Config")]
        public void SetTagProperty(string path, string propertyName, object jsValue)
        {
            var wpath = MonPathUtils.TransformToTagPath(path, true);
            if (!Target.RuntimeContext.TryFindObject<MonRuntimeTag>(wpath, out var tag))
                throw new ArgumentException(string.Format(Resources.Error_MonJurassicMosUtils_SetTagProperty_Target_tag___0___not_found, path));

            var props = tag.GetProperties();
            SetPropertyValueHelper(props, propertyName, jsValue);
        }

        [MonJsLicensedMember("adv-feat", "Advanced-Config")]
        public void CommitChanges()
        {
            Briretec.Mos.Core.IMonContext context = null;
            try
            {
                // first, search for an arbitrary runtime object (any Api object should be 
                // derived and referenced to the appropriate context).
                Target.RuntimeContext.TryFindObject<IMonRuntimeObject>(new MonWeakPath(new[]
                {
                    new MonWeakPathPoint(Tags.MonTagManager.TagsManagerId, MonObjectType.TagsManager)
                }), out var obj);

                // obtain the object's context:
                context = ((IMonContextDependent)obj.GetCreator()).Context;

                context.ChangeTracker.CommitChanges();
            }
            catch
            {
                // On any failure all pending changes are undone and the error is passed on to
                // the script.
                context?.ChangeTracker.UndoAllInternal(true, false);
                // If the anchor lookup fails, obj is null and context is still null when the catch
                // runs, so nothing is undone before the exception is rethrown.
                throw;
            }
        }
   
        /// <summary>
        /// Blocks the current script for a specific amount of milliseconds.
        /// </summary>
        /// <param name="millis"></param>
        public void Sleep(int millis)
        {
            // Negative values return at once. Zero still calls Thread.Sleep, which gives up the
            // rest of the current time slice.
            if (millis < 0)
                return;
            
            System.Threading.Thread.Sleep(millis);
        }

        public void Log(int eventType, string message)
        {
            MonLogEventType eventTypeInternal;
            // 1, 2 and 3 map to Information, Warning and Error; any other number, such as 0 or 5,
            // is logged as Information.
            switch (eventType)
            {//the list of log-event-types and their integral representation
                case 1: eventTypeInternal = MonLogEventType.Information; break;
                case 2: eventTypeInternal = MonLogEventType.Warning; break;
                case 3: eventTypeInternal = MonLogEventType.Error; break;
                default: eventTypeInternal = MonLogEventType.Information; break;
            }

            Target.Log(message, eventTypeInternal);
        }

        public MonJsValueState DemandPoll(string groupName, string path)
        {
            var wpath = MonPathUtils.TransformToDevicePath(groupName, path);

            if (!Target.RuntimeContext.TryFindObject<IMonRuntimeDeviceBase>(wpath, out var device))
                throw new ArgumentException("Couldn't find the device on the following path: " + wpath.AsText());
            
            // The poll result enum is passed on as its integer value, stamped with the current UTC
            // time.
            var state = device.ObtainService.DemandPoll();
            return MonJsValueState.CreateFromClr(true, (int)state, DateTime.UtcNow);
        }

        public bool IsGood(int status)
        {
            // Status codes arrive from JS as signed ints and are reinterpreted as uint. For
            // example, 0x80000000 arrives as -2147483648 and counts as bad, because OPC UA encodes
            // severity in the top two bits (00 good, 01 uncertain, 10 bad).
            return StatusCode.IsGood((uint) status);
        }

        public bool IsBad(int status)
        {
            return StatusCode.IsBad((uint)status);
        }

        public bool IsUncertain(int status)
        {
            return StatusCode.IsUncertain((uint)status);
        }

        public bool IsNotGood(int status)
        {
            // The Not variants are complements, so IsNotGood is true for both bad and uncertain
            // codes.
            return StatusCode.IsNotGood((uint)status);
        }

        public bool IsNotBad(int status)
        {
            return StatusCode.IsNotBad((uint)status);
        }

        public bool IsNotUncertain(int status)
        {
            return StatusCode.IsNotUncertain((uint)status);
        }

        public MonJsDoNothing DoNothing { get; }
    }
}
