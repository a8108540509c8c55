using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Briretec.Common.Utils;
using Briretec.Mos.Core.DataModel;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.References;
using Briretec.Mos.Core.OpcUa;
using Briretec.Mos.Core.Scripts;
using Briretec.Mos.Core.Security;
using Briretec.Mos.Core.ServerManagement;
using Briretec.Mos.Core.Stores;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.TimeSeries;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core
{
    /// <summary>
    /// The root of an object tree: it holds the managers of a project, the object that guards
    /// access to them and the serial numbers of the stamps of the objects made in it. The server,
    /// the client and the prototyping context derive from it and give its change tracker and uids.
    /// </summary>
    public abstract class MonContext : IMonContext, INotifyPropertyChanged
    {
        private readonly object _syncRoot = new object();
        private long _actualSerialNumber;
        private MonObjectStamp _stamp;

        private MonServerManager _serverManager;
        private MonSecurityManager _securityManager;
        private MonDeviceManager _deviceManager;
        private MonTagManager _tagManager;
        private MonOpcUaManager _opcUaManager;
        private MonScriptManager _scriptManager;
        private MonStoreManager _storeManager;
        private MonTimeSeriesManager _timeSeriesManager;

        protected MonContext()
        {
        }

        #region IMonContext

        public object SyncRoot => _syncRoot;

        public abstract MonChangeTracker ChangeTracker { get; }

        public abstract Guid GetUid();

        public abstract Guid GetServerUid();

        /// <summary>
        /// Writes to the log of the process; the server and the client say where the entry comes
        /// from.
        /// </summary>
        public virtual void Log(object source, string message, MonLogEventType type)
        {
            MonLogUtils.AddEventToLog(source?.ToString() ?? GetType().Name, message, type);
        }

        public MonServerManager ServerManager => _serverManager;

        public MonSecurityManager SecurityManager => _securityManager;

        public MonDeviceManager DeviceManager => _deviceManager;

        public MonTagManager TagManager => _tagManager;

        public MonOpcUaManager OpcUaManager => _opcUaManager;

        public MonScriptManager ScriptManager => _scriptManager;

        public MonStoreManager StoreManager => _storeManager;

        public MonTimeSeriesManager TimeSeriesManager => _timeSeriesManager;

        /// <summary>
        /// The last serial number given to a stamp of an object made in this context.
        /// </summary>
        public long ActualSerialNumber
        {
            get
            {
                lock (_syncRoot)
                {
                    return _actualSerialNumber;
                }
            }
        }

        /// <summary>
        /// Moves the serial number on to the given one; it never goes back, so no stamp is given
        /// twice.
        /// </summary>
        public void SpecifySerialNumber(long serialNumber)
        {
            lock (_syncRoot)
            {
                if (serialNumber > _actualSerialNumber)
                    _actualSerialNumber = serialNumber;
            }
        }

        #endregion

        #region Managers

        /// <summary>
        /// Makes a new set of managers and fills them from the object tree.
        /// </summary>
        protected void FillManagers(IMonObjectTreeInfo objectTree)
        {
            if (objectTree == null)
                throw new ArgumentNullException(nameof(objectTree));

            lock (_syncRoot)
            {
                var options = MonInstanceOptions.AsNew();

                var serverManager = new MonServerManager(this, options);
                var securityManager = new MonSecurityManager(this, options);
                var deviceManager = new MonDeviceManager(this, options);
                var tagManager = new MonTagManager(this, options);
                var opcUaManager = new MonOpcUaManager(this, options);
                var scriptManager = new MonScriptManager(this, options);
                var storeManager = new MonStoreManager(this, options);
                var timeSeriesManager = new MonTimeSeriesManager(this, options);

                serverManager.Fill(objectTree);
                securityManager.Fill(objectTree);
                deviceManager.Fill(objectTree);
                tagManager.Fill(objectTree);
                opcUaManager.Fill(objectTree);
                scriptManager.Fill(objectTree);
                storeManager.Fill(objectTree);
                timeSeriesManager.Fill(objectTree);

                _serverManager = serverManager;
                _securityManager = securityManager;
                _deviceManager = deviceManager;
                _tagManager = tagManager;
                _opcUaManager = opcUaManager;
                _scriptManager = scriptManager;
                _storeManager = storeManager;
                _timeSeriesManager = timeSeriesManager;

                // Objects read from JSON (or built by the factories of the default data) come
                // through their stored constructors, which MonInstanceAspect left uninitialized;
                // nothing weaves it, so they are marked here, once the tree is filled.
                foreach (var item in this.Unwrap().Where(x => !((IMonProvideObjectMetaInfo)x).MetaInfo.IsInitialized))
                {
                    ((IMonTrackingObjectInternal)item).Initialized(MonInitializationOrigin.Deserialization);
                    ((IMonProvideObjectMetaInfo)item).MetaInfo.IsInitialized = true;
                }
            }

            RaisePropertyChanged(nameof(ServerManager));
            RaisePropertyChanged(nameof(SecurityManager));
            RaisePropertyChanged(nameof(DeviceManager));
            RaisePropertyChanged(nameof(TagManager));
            RaisePropertyChanged(nameof(OpcUaManager));
            RaisePropertyChanged(nameof(ScriptManager));
            RaisePropertyChanged(nameof(StoreManager));
            RaisePropertyChanged(nameof(TimeSeriesManager));
        }

        #endregion

        #region IMonTrackingObject

        public IMonTrackingObject GetParent() => null;

        /// <summary>
        /// The context is the root of its tree.
        /// </summary>
        public bool IsRoot() => true;

        public IMonTrackingObject FindChild(MonObjectStamp stamp)
        {
            if (stamp == null)
                throw new ArgumentNullException(nameof(stamp));

            return GetChildItems().FirstOrDefault(x => x.Stamp == stamp);
        }

        /// <summary>
        /// The managers, in the order of the object tree; none before the context is filled.
        /// </summary>
        public IEnumerable<IMonTrackingObject> GetChildItems()
        {
            lock (_syncRoot)
            {
                return new IMonTrackingObject[]
                    {
                        _serverManager, _securityManager, _deviceManager, _tagManager,
                        _opcUaManager, _scriptManager, _storeManager, _timeSeriesManager
                    }
                    .Where(x => x != null)
                    .ToArray();
            }
        }

        public MonIdBase GetId() => new MonUidId(GetUid());

        /// <summary>
        /// A context is made by its owner, never from a prototype.
        /// </summary>
        public IMonObjectPrototype GetPrototype(MonPrototypeSettings settings) => throw new NotSupportedException();

        public MonObjectStamp Stamp
        {
            get
            {
                var uid = GetUid();
                if (_stamp == null || _stamp.Uuid != uid)
                    _stamp = new MonObjectStamp(uid, MonObjectStamp.INITIAL);
                return _stamp;
            }
        }

        /// <summary>
        /// The context has no object type of its own; paths end at the context.
        /// </summary>
        public MonObjectType ObjectType => throw new NotSupportedException();

        public bool IsStatic => true;

        /// <summary>
        /// The runtime of a context is made by the server itself.
        /// </summary>
        public bool HasRuntimeObject => false;

        public MonPrototypeMode RuntimePrototyping => MonPrototypeMode.Lite;

        public int SlotNumber { get; set; } = -1;

        IMonContext IMonContextDependent.Context => this;

        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// A new set of managers is told through PropertyChanged (FillManagers), not as child item
        /// changes; and nothing refers to a context, so it raises no reference changes.
        /// </summary>
        event EventHandler<IMonCollectionChangedArgs<IMonTrackingObject>> IMonHierarchicalNode<IMonTrackingObject>.ChildItemsChanged
        {
            add { }
            remove { }
        }

        event EventHandler<IMonCollectionChangedArgs<IMonPropertyReferenceInfo>> IMonHierarchicalNode<IMonPropertyReferenceInfo>.ChildItemsChanged
        {
            add { }
            remove { }
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
