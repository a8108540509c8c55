using System.Reflection;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.Runtime;

namespace Briretec.Mos.Core.Devices.Runtime
{
    /// <summary>
    /// A runtime device typed by its prototype. The prototype type is covariant, so a device can be
    /// handed to services that expect a more general prototype.
    /// </summary>
    public interface IMonRuntimeDevice<out TDevice> : IMonRuntimeDeviceBase
        where TDevice : IMonDevicePrototype
    {
        /// <summary>
        /// Creates a diagnostic (statistic) runtime property of this device that mirrors the given
        /// property of target.
        /// </summary>
        MonRuntimeStatisticProperty<T> CreateDiagnosticPropertyProjection<T>(object target, PropertyInfo propertyInfo);

        /// <summary>
        /// Creates a runtime property of this device that mirrors the given design property.
        /// </summary>
        MonRuntimeSimpleDesignProperty CreateDesignPropertyProjection(PropertyInfo propertyInfo, MonObjectPropertyMetadata metadata);
    }
}
