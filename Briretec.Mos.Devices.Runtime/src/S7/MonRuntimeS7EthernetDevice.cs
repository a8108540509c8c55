/*
 * Runs an S7 PLC reached over TCP as a runtime device. The device class mirrors seven connection
 * settings of its design object as runtime properties. It also turns socket, timeout and S7 errors
 * into communication exceptions and registers the obtain, write, channel and diagnostic services.
 * MonS7ChannelService builds one MonS7EthernetDriverBundle per connection, which holds the
 * S7Client and a copy of the settings that connection was opened with. Values flow from each new
 * prototype snapshot into the projections, and FillProperties hands out those same projection
 * objects, so both share one state.
 */
using MoreLinq;
using System;
using System.IO;
using System.Net.Sockets;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.OpcUa.Runtime;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Devices.S7;
using Briretec.Mos.Devices.S7.Addresses;
using Briretec.Mos.Devices.Runtime.S7.Dispatchers;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Devices.Runtime.S7.Services;
using Briretec.Mos.Devices.Runtime.Socket;
using Sharp7;

namespace Briretec.Mos.Devices.Runtime.S7 {
	public class MonRuntimeS7EthernetDevice : MonRuntimeByteBlockDevice<MonS7EthernetDevice,
			MonS7EthernetDevicePrototype, MonS7DataAddressPrototype, MonS7Obtainer, MonS7EthernetDriverBundle>,
			IMonS7EthernetRuntimeDevice {
			
		#region fields

		/// <summary>
		/// Each projection is created once in the constructor and afterwards only updated;
		/// FillProperties publishes these same instances, so later snapshot updates reach the
		/// property collection.
		/// </summary>
		private readonly MonRuntimeSimpleDesignProperty _host;
		private readonly MonRuntimeSimpleDesignProperty _connectionType;
		private readonly MonRuntimeSimpleDesignProperty _maxPduSize;
		private readonly MonRuntimeSimpleDesignProperty _slot;
		private readonly MonRuntimeSimpleDesignProperty _rack;
		private readonly MonRuntimeSimpleDesignProperty _connectionTimeout;
		private readonly MonRuntimeSimpleDesignProperty _port;

		#endregion

		#region public functions
		
		/// <summary>
		/// Binds each projection to one property of the creator through a PropertyInfo taken from a
		/// lambda, so the projection knows which design property it mirrors; its value is filled in
		/// later by UpdateSnapshotCore.
		/// </summary>
		public MonRuntimeS7EthernetDevice(MonS7EthernetDevice creator) : base(creator) {
			_host = MonMosUtils.CreateDesignPropertyProjection(this,
				MonLambdaUtils.GetPropertyInfo(creator, x => x.Host));
			_connectionType = MonMosUtils.CreateDesignPropertyProjection(this,
				MonLambdaUtils.GetPropertyInfo(creator, x => x.ConnectionType));
			_maxPduSize = MonMosUtils.CreateDesignPropertyProjection(this,
				MonLambdaUtils.GetPropertyInfo(creator, x => x.MaxPduSize));
			_slot = MonMosUtils.CreateDesignPropertyProjection(this,
				MonLambdaUtils.GetPropertyInfo(creator, x => x.Slot));
			_rack = MonMosUtils.CreateDesignPropertyProjection(this,
				MonLambdaUtils.GetPropertyInfo(creator, x => x.Rack));
			_connectionTimeout = MonMosUtils.CreateDesignPropertyProjection(this,
				MonLambdaUtils.GetPropertyInfo(creator, x => x.ConnectionTimeout));
			_port = MonMosUtils.CreateDesignPropertyProjection(this,
				MonLambdaUtils.GetPropertyInfo(creator, x => x.Port));
		}

		#endregion

		#region protected functions

		/// <summary>
		/// Runs the base update first, then copies the current prototype's connection settings into
		/// the projections, rewriting all seven values on every call.
		/// </summary>
		protected override void UpdateSnapshotCore(MonS7EthernetDevice creator,
			MonS7EthernetDevicePrototype prevPrototype, MonS7EthernetDevicePrototype curPrototype) {

			base.UpdateSnapshotCore(creator, prevPrototype, curPrototype);

			_host.UpdateValue(curPrototype.Host);
			_connectionType.UpdateValue(curPrototype.ConnectionType);
			_maxPduSize.UpdateValue(curPrototype.MaxPduSize);
			_slot.UpdateValue(curPrototype.Slot);
			_rack.UpdateValue(curPrototype.Rack);
			_connectionTimeout.UpdateValue(curPrototype.ConnectionTimeout);
			_port.UpdateValue(curPrototype.Port);
		}
		
		/// <summary>
		/// Adds the seven connection-setting projections after the base properties, so they follow
		/// the inherited entries in the collection.
		/// </summary>
		protected override void FillProperties(MonRuntimeObjectPropertyCollection properties) {
			base.FillProperties(properties);
			
			properties.Add(_host);
			properties.Add(_connectionType);
			properties.Add(_maxPduSize);
			properties.Add(_slot);
			properties.Add(_rack);
			properties.Add(_connectionTimeout);
			properties.Add(_port);
		}

		/// <summary>
		/// Rethrows the error as a MonCommunicationException, with the original as inner exception,
		/// when it is an invalid-operation, socket, timeout, IO or format error, or wraps a
		/// SocketException. It also rethrows S7 errors whose code MonS7SpecificException classifies
		/// as communication errors; a raw Sharp7 S7Exception is classified by wrapping its
		/// ErrorCode. Any other error returns without throwing, for example an S7 code that
		/// IsOutOfRangeError reports.
		/// </summary>
		public override void PollReadWriteErrorInterceptor(Exception error) {
		    if (error is InvalidOperationException || error is SocketException ||
				error is TimeoutException || error is IOException || error is FormatException ||
				error.InnerException is SocketException ||
				(error as MonS7SpecificException)?.IsCommunicationError() == true ||
				(error is Sharp7.S7Exception s7 && new MonS7SpecificException(s7.ErrorCode).IsCommunicationError()))
		        throw new MonCommunicationException(error.Message, error, true);
		}
		
		#endregion

		public override string FeatureBase => "s7";

		/// <summary>
		/// Registers the S7 obtain, write, channel and diagnostic services after the base services,
		/// each with this device as owner.
		/// </summary>
		protected override void RegisterServices(
			MonServiceAccessObject<IMonDeviceServiceBase> services) {

			base.RegisterServices(services);
			
			services.Register(new MonS7ObtainService(this));
			services.Register(new MonS7WriteService(this));
			services.Register(new MonS7ChannelService(this));
			services.Register(new MonS7DiagnosticService(this));
		}
	}

	/// <summary>
	/// Holds the live S7Client and the connection settings of one TCP connection, as built by
	/// MonS7ChannelService.ConnectAsyncImpl.
	/// </summary>
	public sealed class MonS7EthernetDriverBundle :
		MonDriverBundle<MonScanBufferItem>, IMonCommonS7Device {

		public MonS7EthernetDriverBundle(MonS7ConnectionType connectionType, MonS7PduSizes maxPduSize,
            int rack, int slot, string host, int connectionTimeout, int requestTimeout, int port, MonTcpConnector connector) {
			ConnectionType = connectionType;
			MaxPduSize = maxPduSize;
			Rack = rack;
			Slot = slot;
			Host = host;
			ConnectionTimeout = connectionTimeout;
			RequestTimeout = requestTimeout;
			Port = port;

			// The client runs over the connector that is already open, and the connection type is
			// applied at once as its numeric value, before any ISO connection is made on it.
			Client = new S7Client(connector);
			Client.SetConnectionType((ushort)ConnectionType);
		}

		#region IMonCommonS7Device
		public S7Client Client { get; set; }
		public MonS7ConnectionType ConnectionType { get; set; }
		public MonS7PduSizes MaxPduSize { get; set; }
		public int Rack { get; set; }
		public int Slot { get; set; }
		public string Host { get; set; }
		public int ConnectionTimeout { get; set; }
		public int RequestTimeout { get; set; }
		public int Port { get; set; }
		public int CodePage { get; set; }
		/// <summary>
		/// Starts false and is set by MonS7ChannelService.SpecialActionAsync once its ISO
		/// connection succeeds, so later calls on the same bundle skip that step.
		/// </summary>
		public bool IsoConnectionInitialized { get; set; }
		#endregion
	}
}
