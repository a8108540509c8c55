/*
 * Represents at runtime a device reached over IEC 60870-5. It adds no design properties of its
 * own, leaves snapshot construction to the base class, and adds a linked-device diagnostic service
 * to the base services.
 */
using System.Diagnostics.CodeAnalysis;
using Briretec.Common;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Runtime.History;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Devices.IEC60870.CS104;
using Briretec.Mos.Devices.IEC60870.Runtime;
using Briretec.Mos.Devices.Runtime.IEC60870.CS104.Services;

namespace Briretec.Mos.Devices.Runtime.IEC60870.CS104
{
    /// <summary>Компонент исполнения, описывающий подключенное устройство по протоколу МЭК 60870-5(-101/-103/-104/-104s).</summary>
    [SuppressMessage("ReSharper", "ArrangeThisQualifier"), SuppressMessage("ReSharper", "RedundantNameQualifier"), SuppressMessage("ReSharper", "ArrangeNamespaceBody")]
    public sealed class MonRuntimeIEC104SubDevice: MonRuntimeIEC104Device<MonIEC104SubDevice, IMonIEC104SubDevicePrototype>, IMonRuntimeIEC104SubDevice
    {
        /// <summary>Конструктор для создания снапшота на основе прототипа <see cref="MonIEC104SubDevice" />.</summary>
        /// <param name="creator">Прототип снапшота.</param>
        public MonRuntimeIEC104SubDevice(MonIEC104SubDevice creator): base(creator)
        {
        }

        /// <summary>
        /// Base services are registered first, then the linked-device diagnostic service built
        /// around this instance.
        /// </summary>
        protected override void RegisterServices(MonServiceAccessObject<Briretec.Mos.Core.Devices.Runtime.Services.IMonDeviceServiceBase> services)
        {
            base.RegisterServices(services);
            services.Register(new MonIec104LinkedDeviceDiagnosticService(this));
        }

        /// <summary>
        /// Plain read-write state with no validation or change notification. It starts at the
        /// enum's default value until a caller sets it.
        /// </summary>
        public MonReadyBusyState State { get; set; }
    }
}
