/*
 * Exposes the connection and framing settings of an IEC 60870-5 primary device as runtime design
 * properties of its snapshot, and adds the device's channel services. The constructor creates one
 * projection per prototype setting and keeps each in a readonly field. FillProperties publishes
 * those projections after the base class's own. UpdateSnapshotCore refreshes them from the current
 * prototype version once the base update has run. RegisterServices layers a channel service and a
 * channel diagnostic service over the base registrations.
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
    /// <summary>Компонент исполнения источника данных, работающий по протоколу МЭК 60870-5(-101/-103/-104/-104s) в режиме ведущего.</summary>
    [SuppressMessage("ReSharper", "ArrangeThisQualifier"), SuppressMessage("ReSharper", "RedundantNameQualifier"), SuppressMessage("ReSharper", "ArrangeNamespaceBody")]
    public sealed class MonRuntimeIEC104PrimaryDevice: MonRuntimeIEC104Device<MonIEC104PrimaryDevice, MonIEC104PrimaryDevicePrototype>, IMonRuntimeIEC104PrimaryDevice
    {
        /// <summary>Конструктор для создания снапшота на основе прототипа <see cref="T:MonIEC104PrimaryDevice" />.</summary>
        /// <param name="creator">Прототип снапшота.</param>
        [SuppressMessage("ReSharper", "ArrangeThisQualifier"), SuppressMessage("ReSharper", "RedundantNameQualifier"), SuppressMessage("ReSharper", "ArrangeNamespaceBody")]
        public MonRuntimeIEC104PrimaryDevice(MonIEC104PrimaryDevice creator): base(creator)
        {
            // Имя свойства: Host
            var hostPropInfo = MonLambdaUtils.GetPropertyInfo(creator, x => x.Host);
            // The property is picked out by a lambda over the creator rather than by a name
            // string, so the reference follows the prototype property if it is renamed. The
            // projection is bound to this runtime object, and every other setting below repeats
            // this two-step pattern.
            this._host = MonMosUtils.CreateDesignPropertyProjection(this, hostPropInfo);
            
            // Имя свойства: Port
            var portPropInfo = MonLambdaUtils.GetPropertyInfo(creator, x => x.Port);
            this._port = MonMosUtils.CreateDesignPropertyProjection(this, portPropInfo);
            
            // Имя свойства: T0
            var t0PropInfo = MonLambdaUtils.GetPropertyInfo(creator, x => x.T0);
            this._t0 = MonMosUtils.CreateDesignPropertyProjection(this, t0PropInfo);
            
            // Имя свойства: T1
            var t1PropInfo = MonLambdaUtils.GetPropertyInfo(creator, x => x.T1);
            this._t1 = MonMosUtils.CreateDesignPropertyProjection(this, t1PropInfo);
            
            // Имя свойства: T2
            var t2PropInfo = MonLambdaUtils.GetPropertyInfo(creator, x => x.T2);
            this._t2 = MonMosUtils.CreateDesignPropertyProjection(this, t2PropInfo);
            
            // Имя свойства: T3
            var t3PropInfo = MonLambdaUtils.GetPropertyInfo(creator, x => x.T3);
            this._t3 = MonMosUtils.CreateDesignPropertyProjection(this, t3PropInfo);
            
            // Имя свойства: K
            var kPropInfo = MonLambdaUtils.GetPropertyInfo(creator, x => x.K);
            this._k = MonMosUtils.CreateDesignPropertyProjection(this, kPropInfo);
            
            // Имя свойства: W
            var wPropInfo = MonLambdaUtils.GetPropertyInfo(creator, x => x.W);
            this._w = MonMosUtils.CreateDesignPropertyProjection(this, wPropInfo);
            
            // Имя свойства: UseSsl
            var useSslPropInfo = MonLambdaUtils.GetPropertyInfo(creator, x => x.UseSsl);
            this._useSsl = MonMosUtils.CreateDesignPropertyProjection(this, useSslPropInfo);
            
            // Имя свойства: SslVerificationMode
            var sslVerificationModePropInfo = MonLambdaUtils.GetPropertyInfo(creator, x => x.SslVerificationMode);
            this._sslVerificationMode = MonMosUtils.CreateDesignPropertyProjection(this, sslVerificationModePropInfo);
            
            // Имя свойства: OriginatorAddress
            var originatorAddressPropInfo = MonLambdaUtils.GetPropertyInfo(creator, x => x.OriginatorAddress);
            this._originatorAddress = MonMosUtils.CreateDesignPropertyProjection(this, originatorAddressPropInfo);
            
            // Имя свойства: SizeOfIOA
            var sizeOfIOAPropInfo = MonLambdaUtils.GetPropertyInfo(creator, x => x.SizeOfIOA);
            this._sizeOfIOA = MonMosUtils.CreateDesignPropertyProjection(this, sizeOfIOAPropInfo);
            
            // Имя свойства: SizeOfCOT
            var sizeOfCOTPropInfo = MonLambdaUtils.GetPropertyInfo(creator, x => x.SizeOfCOT);
            this._sizeOfCOT = MonMosUtils.CreateDesignPropertyProjection(this, sizeOfCOTPropInfo);
            
            // Имя свойства: SizeOfCA
            var sizeOfCAPropInfo = MonLambdaUtils.GetPropertyInfo(creator, x => x.SizeOfCA);
            this._sizeOfCA = MonMosUtils.CreateDesignPropertyProjection(this, sizeOfCAPropInfo);
            
            // Имя свойства: MaxASDUSize
            var maxAsduSizePropInfo = MonLambdaUtils.GetPropertyInfo(creator, x => x.MaxASDUSize);
            this._maxAsduSize = MonMosUtils.CreateDesignPropertyProjection(this, maxAsduSizePropInfo);
        }
        
        /// <summary>Метод заполнения коллекции свойств.</summary>
        /// <param name="properties">Коллекция свойств.</param>
        protected override void FillProperties(MonRuntimeObjectPropertyCollection properties)
        {
            // The base class contributes its properties first, and the IEC 104 settings are added
            // after them.
            base.FillProperties(properties);
            // All fifteen projections are the same instances that UpdateSnapshotCore later
            // refreshes, so a value pushed there is seen through this collection without adding
            // anything again. Each field is added exactly once, so no setting appears twice.
            properties.Add(_host);
            properties.Add(_port);
            properties.Add(_t0);
            properties.Add(_t1);
            properties.Add(_t2);
            properties.Add(_t3);
            properties.Add(_k);
            properties.Add(_w);
            properties.Add(_useSsl);
            properties.Add(_sslVerificationMode);
            properties.Add(_originatorAddress);
            properties.Add(_sizeOfCA);
            properties.Add(_sizeOfIOA);
            properties.Add(_sizeOfCOT);
            properties.Add(_maxAsduSize);
        }

        /// <summary>Метод проекции прототипа на снапшот.</summary>
        /// <param name="creator">Прототип снапшота.</param>
        /// <param name="prevPrototype">Предыдущая версия прототипа.</param>
        /// <param name="currentPrototype">Текущая версия прототипа.</param>
        protected override void UpdateSnapshotCore(MonIEC104PrimaryDevice creator, MonIEC104PrimaryDevicePrototype prevPrototype, MonIEC104PrimaryDevicePrototype currentPrototype)
        {
            // The base projection runs first. Then each setting takes its value from
            // currentPrototype only, so after the call every projection reflects the latest
            // prototype regardless of what it held before.
            base.UpdateSnapshotCore(creator, prevPrototype, currentPrototype);
            // Values are written into the existing projection objects rather than replacing them.
            // Because the fields are readonly, the instances already placed in the property
            // collection stay the ones that change.
            this._host.UpdateValue(currentPrototype.Host);
            this._port.UpdateValue(currentPrototype.Port);
            this._t0.UpdateValue(currentPrototype.T0);
            this._t1.UpdateValue(currentPrototype.T1);
            this._t2.UpdateValue(currentPrototype.T2);
            this._t3.UpdateValue(currentPrototype.T3);
            this._k.UpdateValue(currentPrototype.K);
            this._w.UpdateValue(currentPrototype.W);
            this._useSsl.UpdateValue(currentPrototype.UseSsl);
            this._sslVerificationMode.UpdateValue(currentPrototype.SslVerificationMode);
            this._originatorAddress.UpdateValue(currentPrototype.OriginatorAddress);
            this._sizeOfCOT.UpdateValue(currentPrototype.SizeOfCOT);
            this._sizeOfCA.UpdateValue(currentPrototype.SizeOfCA);
            this._sizeOfIOA.UpdateValue(currentPrototype.SizeOfIOA);
            this._maxAsduSize.UpdateValue(currentPrototype.MaxASDUSize);
        }

        /// <summary>
        /// Registers the services the primary device offers on top of whatever the base class
        /// provides.
        /// </summary>
        protected override void RegisterServices(MonServiceAccessObject<Briretec.Mos.Core.Devices.Runtime.Services.IMonDeviceServiceBase> services)
        {
            // Base registrations go in before the IEC 104 specific services.
            base.RegisterServices(services);
            // Both services are built around this device instance, so they work on its current
            // settings and state rather than on a copy taken here.
            services.Register(new MonIec104ChannelService(this));
            services.Register(new MonIec104ChannelDiagnosticService(this));
        }

        /// <summary>
        /// Projections of the prototype's settings, assigned once in the constructor. Being
        /// readonly, they are the same instances in FillProperties and UpdateSnapshotCore for the
        /// object's whole life.
        /// </summary>
        private readonly MonRuntimeSimpleDesignProperty _host;
        private readonly MonRuntimeSimpleDesignProperty _port;
        private readonly MonRuntimeSimpleDesignProperty _t0;
        private readonly MonRuntimeSimpleDesignProperty _t1;
        private readonly MonRuntimeSimpleDesignProperty _t2;
        private readonly MonRuntimeSimpleDesignProperty _t3;
        private readonly MonRuntimeSimpleDesignProperty _k;
        private readonly MonRuntimeSimpleDesignProperty _w;
        private readonly MonRuntimeSimpleDesignProperty _useSsl;
        private readonly MonRuntimeSimpleDesignProperty _sslVerificationMode;
        private readonly MonRuntimeSimpleDesignProperty _originatorAddress;
        private readonly MonRuntimeSimpleDesignProperty _sizeOfCA;
        private readonly MonRuntimeSimpleDesignProperty _sizeOfCOT;
        private readonly MonRuntimeSimpleDesignProperty _sizeOfIOA;
        private readonly MonRuntimeSimpleDesignProperty _maxAsduSize;
    }
}
