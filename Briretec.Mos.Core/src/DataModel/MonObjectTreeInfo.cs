/*
 * Builds a snapshot of the server's configuration for the object tree. BuildObjectTree creates one
 * info object per manager and calls Configure on each with the same context, so each reads its own
 * manager. It then passes all eight into the MonObjectTreeInfo constructor, which rejects any
 * null. MonServerManagerInfo takes the web API access mode from the context's server manager.
 * MonServerManagerSettings carries the same property but can only be filled through its setter,
 * since its Configure throws.
 */
using System;

using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Security;
using Briretec.Mos.Core.ServerManagement;

namespace Briretec.Mos.Core.DataModel
{
    public class MonObjectTreeInfo : IMonObjectTreeInfo
    {
        public IMonServerManagerInfo Server { get; }
        public IMonSecurityManagerInfo Security { get; }
        public IMonDeviceManagerInfo Devices { get; }
        public IMonTagManagerInfo Tags { get; }
        public IMonOpcUaManagerInfo OpcUa { get; }
        public IMonScriptManagerInfo Scripts { get; }
        public IMonStoreManagerInfo DataStores { get; }
        public IMonTimeSeriesManagerInfo TimeSeries { get; }

        /// <summary>
        /// Arguments are checked in parameter order, and the first null throws
        /// ArgumentNullException naming that parameter, so no partly filled tree is ever created.
        /// </summary>
        public MonObjectTreeInfo([NotNull] IMonServerManagerInfo server, [NotNull] IMonSecurityManagerInfo security, [NotNull] IMonDeviceManagerInfo devices, [NotNull] IMonTagManagerInfo tags, [NotNull] IMonOpcUaManagerInfo opcUa, [NotNull] IMonScriptManagerInfo scripts, [NotNull] IMonStoreManagerInfo dataStores, [NotNull] IMonTimeSeriesManagerInfo timeSeries)
        {
            Server = server ?? throw new ArgumentNullException(nameof(server));
            Security = security ?? throw new ArgumentNullException(nameof(security));
            Devices = devices ?? throw new ArgumentNullException(nameof(devices));
            Tags = tags ?? throw new ArgumentNullException(nameof(tags));
            OpcUa = opcUa ?? throw new ArgumentNullException(nameof(opcUa));
            Scripts = scripts ?? throw new ArgumentNullException(nameof(scripts));
            DataStores = dataStores ?? throw new ArgumentNullException(nameof(dataStores));
            TimeSeries = timeSeries ?? throw new ArgumentNullException(nameof(timeSeries));
        }

        /// <summary>
        /// The info objects are created and configured one after another. If any Configure throws,
        /// the build stops and no tree is returned.
        /// </summary>
        public static MonObjectTreeInfo BuildObjectTree([NotNull] IMonContext context)
        {
            if (context == null) throw new ArgumentNullException(nameof(context));

            var server = new MonServerManagerInfo();
            server.Configure(context);

            var security = new MonSecurityManagerInfo();
            security.Configure(context);

            var devices = new MonDeviceManagerInfo();
            devices.Configure(context);
            
            var tags = new MonTagManagerInfo();
            tags.Configure(context);
            
            var opcUa = new MonOpcUaManagerInfo();
            opcUa.Configure(context);

            var scripts = new MonScriptManagerInfo();
            scripts.Configure(context);

            var dataStores = new MonStoreManagerInfo();
            dataStores.Configure(context);

            var timeSeries = new MonTimeSeriesManagerInfo();
            timeSeries.Configure(context);

            return new MonObjectTreeInfo(server, security, devices, tags, opcUa, scripts, dataStores, timeSeries);
        }
    }

    public class MonServerManagerInfo : MonObjectTreeManagerInfo, IMonServerManagerInfo
    {
        public MonWebApiAccessMode WebApiAccess { get; set; }

        /// <summary>
        /// Takes the access mode once, at Configure time, after rejecting a null context.
        /// </summary>
        public override void Configure([NotNull] IMonContext context)
        {
            if (context == null) throw new ArgumentNullException(nameof(context));
            
            WebApiAccess = context.ServerManager.WebApiAccess;
        }
    }

    public class MonServerManagerSettings : MonObjectTreeManagerInfo, IMonServerManagerInfo
    {
        public MonWebApiAccessMode WebApiAccess { get; set; }

        /// <summary>
        /// Throws NotSupportedException; BuildObjectTree uses MonServerManagerInfo rather than this
        /// type to read the server manager from a context.
        /// </summary>
        public override void Configure(IMonContext context)
        {
            throw new NotSupportedException();
        }
    }
}
