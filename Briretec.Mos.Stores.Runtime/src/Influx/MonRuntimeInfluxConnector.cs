namespace Briretec.Mos.Stores.Runtime.Influx
{
  #region Using Directives

  using System;
  using System.Net;
  using System.Net.Http;
  using System.Net.Sockets;
  using Briretec.Mos.Core.Devices.Runtime;
  using Briretec.Mos.Core.Devices.Runtime.Services;
  using Briretec.Mos.Core.OpcUa.Runtime;
  using Briretec.Mos.Core.Runtime;
  using Briretec.Mos.Core.Runtime.History;
  using Briretec.Mos.Core.Utils;
  using Briretec.Mos.Stores.Common;
  using Briretec.Mos.Stores.Connectors;
  using Briretec.Mos.Stores.Influx;
  using Briretec.Mos.Stores.Influx.DataAddresses;
  using Briretec.Mos.Stores.Influx.Runtime;
  using Briretec.Mos.Stores.Runtime.Common;
  using Briretec.Mos.Stores.Runtime.Influx.History;
  using Briretec.Mos.Stores.Runtime.Influx.Obtainers;
  using Briretec.Mos.Stores.Runtime.Influx.Services;

  #endregion

  /// <summary>
  /// Briretec Influx runtime connector.
  /// </summary>
  /// <seealso cref="Briretec.Mos.Stores.Influx.Runtime.IMonRuntimeInfluxConnector" />
  public sealed class MonRuntimeInfluxConnector : MonRuntimeCapacityDevice<MonInfluxConnector, MonInfluxConnectorPrototype, MonInfluxConnectorTagAddressPrototype, MonInfluxConnectorObtainer, MonInfluxConnectorBundle>, IMonRuntimeInfluxConnector
  {
    #region Private Properties

    /// <summary>
    /// Store the capabilities of the connector.
    /// </summary>
    private readonly MonHistorianCapabilities _historianCapabilities;

    /// <summary>
    /// Design property that stores the Host property for display reasons.
    /// </summary>
    private readonly MonRuntimeSimpleDesignProperty _host;

    /// <summary>
    /// Design property that stores the Port property for display reasons.
    /// </summary>
    private readonly MonRuntimeSimpleDesignProperty _port;

    /// <summary>
    /// Design property that stores the Database property for display reasons.
    /// </summary>
    private readonly MonRuntimeSimpleDesignProperty _database;

    /// <summary>
    /// Design property that stores the UseCredentials property for display reasons.
    /// </summary>
    private readonly MonRuntimeSimpleDesignProperty _useCredentials;

    /// <summary>
    /// Design property that stores the Password property for display reasons.
    /// </summary>
    private readonly MonRuntimeStoreProviderPasswordProperty _password;

    /// <summary>
    /// Design property that stores the useSsl property for display reasons.
    /// </summary>
    private readonly MonRuntimeSimpleDesignProperty _useSsl;

    /// <summary>
    /// Design property that stores the username property for display reasons.
    /// </summary>
    private readonly MonRuntimeSimpleDesignProperty _username;

    /// <summary>
    /// Design property that stores the sslVerificationMode property for display reasons.
    /// </summary>
    private readonly MonRuntimeSimpleDesignProperty _sslVerificationMode;

    /// <summary>
    /// Design property that stores the measurement property for display reasons.
    /// </summary>
    private readonly MonRuntimeSimpleDesignProperty _measurement;

    /// <summary>
    /// Design property that stores the retentionPolicy property for display reasons.
    /// </summary>
    private readonly MonRuntimeSimpleDesignProperty _retentionPolicy;

    /// <summary>
    /// Design property that stores the queryTemplate property for display reasons.
    /// </summary>
    private readonly MonRuntimeSimpleDesignProperty _queryTemplate;

    #endregion

    /// <summary>
    /// Initializes a new instance of the <see cref="MonRuntimeInfluxConnector"/> class.
    /// </summary>
    /// <param name="creator">The input creator.</param>
    public MonRuntimeInfluxConnector(MonInfluxConnector creator)
      : base(creator)
    {
      // Each setting is projected as a display property that is bound to the creator's property
      // info, and UpdateSnapshotCore later pushes new values into it. Any setting added here must
      // also be updated in UpdateSnapshotCore and added in FillProperties, or it will show a stale
      // value or not appear at all.
      var hProp = MonLambdaUtils.GetPropertyInfo(creator, x => x.Host);
      this._host = MonMosUtils.CreateDesignPropertyProjection(this, hProp);

      var pProp = MonLambdaUtils.GetPropertyInfo(creator, x => x.Port);
      this._port = MonMosUtils.CreateDesignPropertyProjection(this, pProp);

      var dbProp = MonLambdaUtils.GetPropertyInfo(creator, x => x.Database);
      this._database = MonMosUtils.CreateDesignPropertyProjection(this, dbProp);

      var uProp = MonLambdaUtils.GetPropertyInfo(creator, x => x.UseCredentials);
      this._useCredentials = MonMosUtils.CreateDesignPropertyProjection(this, uProp);

      var nuProp = MonLambdaUtils.GetPropertyInfo(creator, x => x.Username);
      this._username = MonMosUtils.CreateDesignPropertyProjection(this, nuProp);

      // The password is built as a dedicated store-provider password property instead of a plain
      // projection, unlike every other setting here.
      this._password = new MonRuntimeStoreProviderPasswordProperty(this);

      var useSslProp = MonLambdaUtils.GetPropertyInfo(creator, x => x.UseSsl);
      this._useSsl = MonMosUtils.CreateDesignPropertyProjection(this, useSslProp);

      var sslVerifyProp = MonLambdaUtils.GetPropertyInfo(creator, x => x.SslVerificationMode);
      this._sslVerificationMode = MonMosUtils.CreateDesignPropertyProjection(this, sslVerifyProp);

      var retentionProp = MonLambdaUtils.GetPropertyInfo(creator, x => x.RetentionPolicy);
      this._retentionPolicy = MonMosUtils.CreateDesignPropertyProjection(this, retentionProp);

      var measurementProp = MonLambdaUtils.GetPropertyInfo(creator, x => x.Measurement);
      this._measurement = MonMosUtils.CreateDesignPropertyProjection(this, measurementProp);

      var queryTemplateProp = MonLambdaUtils.GetPropertyInfo(creator, x => x.QueryTemplate);
      this._queryTemplate = MonMosUtils.CreateDesignPropertyProjection(this, queryTemplateProp);

      // Both historian capability flags are set to true once in the constructor. They are not
      // recomputed when the prototype changes.
      this._historianCapabilities = new MonHistorianCapabilities(true, true);
    }

    #region Protected Methods

    /// <summary>
    /// Updates the snapshot internal method.
    /// </summary>
    /// <param name="creator">The creator.</param>
    /// <param name="prevPrototype">The prev prototype.</param>
    /// <param name="curPrototype">The cur prototype.</param>
    protected override void UpdateSnapshotCore(MonInfluxConnector creator, MonInfluxConnectorPrototype prevPrototype, MonInfluxConnectorPrototype curPrototype)
    {
      // Always be sure to update the base properties.
      base.UpdateSnapshotCore(creator, prevPrototype, curPrototype);

      // These values are taken from curPrototype only, and prevPrototype is not compared. Every
      // projection is therefore refreshed on each snapshot, whether or not its setting changed.
      this._host.UpdateValue(curPrototype.Host);
      this._port.UpdateValue(curPrototype.Port);
      this._database.UpdateValue(curPrototype.Database);
      this._useCredentials.UpdateValue(curPrototype.UseCredentials);
      this._username.UpdateValue(curPrototype.Username);
      this._password.UpdateValue(curPrototype.Password);
      this._useSsl.UpdateValue(curPrototype.UseSsl);
      this._sslVerificationMode.UpdateValue(curPrototype.SslVerificationMode);
      this._retentionPolicy.UpdateValue(curPrototype.RetentionPolicy);
      this._measurement.UpdateValue(curPrototype.Measurement);
      this._queryTemplate.UpdateValue(curPrototype.QueryTemplate);
    }

    /// <summary>
    /// Fills the properties.
    /// </summary>
    /// <param name="properties">Fills the properties.</param>
    protected override void FillProperties(MonRuntimeObjectPropertyCollection properties)
    {
      // The base properties are added first, and the Influx settings follow in this order.
      // Reordering these calls changes the order in which they are listed.
      base.FillProperties(properties);
      properties.Add(this._host);
      properties.Add(this._port);
      properties.Add(this._database);
      properties.Add(this._useCredentials);
      properties.Add(this._useSsl);
      properties.Add(this._username);
      properties.Add(this._password);
      properties.Add(this._sslVerificationMode);
      properties.Add(this._retentionPolicy);
      properties.Add(this._measurement);
      properties.Add(this._queryTemplate);
    }
    #endregion

    /// <summary>
    /// Polls the read write error interceptor.
    /// </summary>
    /// <param name="x">The input exception.</param>
    public override void PollReadWriteErrorInterceptor(Exception x)
    {
      // Timeouts and socket, web and HTTP failures are rethrown as a communication exception that
      // wraps the original. Any other exception type falls through untouched, so the caller
      // handles it as usual.
      if (x is TimeoutException || x is SocketException || x is WebException || x is HttpRequestException)
      {
        throw new MonCommunicationException(x.Message, x, true);
      }
    }

    /// <summary>
    /// Gets the feature base string.
    /// </summary>
    /// <value>The feature base.</value>
    public override string FeatureBase => "influx";

    /// <summary>
    /// Registers the services.
    /// </summary>
    /// <param name="services">The services collection to fill with contextual services.</param>
    protected override void RegisterServices(MonServiceAccessObject<IMonDeviceServiceBase> services)
    {
      // The base services are registered before the Influx ones. GetHistoryReader depends on
      // MonInfluxClientService being registered here, because it resolves the client through
      // GetService.
      base.RegisterServices(services);
      services.Register(new MonInfluxObtainService(this));
      services.Register(new MonInfluxClientService(this));
      services.Register(new MonInfluxWriteService(this));
      services.Register(new MonInfluxChannelService(this));
      services.Register(new MonInfluxDiagnosticService(this));
    }

    /// <summary>
    /// Gets the history reader.
    /// </summary>
    /// <returns>IMonHistoryReaderBase.</returns>
    protected override IMonHistoryReaderBase GetHistoryReader()
    {
      // The prototype comes from the known Running state, and that prototype is the one the client
      // service uses to supply the driver. The reader is then built with this same prototype and
      // driver, so both share one configuration snapshot.
      this.GetKnownState(MonRuntimeStateType.Running, out MonInfluxConnectorPrototype prototype);

      var driver = this.GetService<MonInfluxClientService>().Get(prototype);
      return new MonInfluxConnectorHistoryReader(this, prototype, driver);
    }

    /// <summary>
    /// Gets the historian capabilities.
    /// </summary>
    /// <value>The historian capabilities.</value>
    public override MonHistorianCapabilities HistorianCapabilities => this._historianCapabilities;
  }
}
