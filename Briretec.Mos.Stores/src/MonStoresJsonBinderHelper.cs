/*
 * Builds one static table that pairs short string names with the runtime types of store providers,
 * store addresses, connectors and data-connector objects, each usually with its array and
 * prototype forms, so other code can look a type up by a compact name. The static constructor
 * fills the table once, the first time TypeMapping or another non-constant static member is used.
 * Reading one of the public string constants does not fill it, because C# copies const values into
 * the calling code. The first half of the constructor adds every name by hand. The second half
 * passes a base name and a list of types to MappingUtils, which builds each key from the base name
 * by checking whether the type is an array and whether it is assignable to IMonObjectPrototype.
 */
namespace Briretec.Mos.Stores
{  
  using Briretec.Mos.Stores.Rest.Addresses;
  using Briretec.Mos.Stores.MsSql.TsAddresses;
  using Briretec.Mos.Stores.Oracle;
  using Briretec.Mos.Stores.Oracle.TsAddresses;
  using Briretec.Mos.Stores.MySql;
  using Briretec.Mos.Stores.MySql.TsAddresses;
  using System;
  using Briretec.Mos.Stores.Pgsql.TsAddresses;
  using Briretec.Mos.Stores.Mongo.Addresses;
  using Briretec.Mos.Core.Utils;
  using Briretec.Mos.Stores.Mongo;
  using Briretec.Mos.Stores.DataConnectors.Addresses;
  using Briretec.Mos.Stores.DataConnectors;
  using Briretec.Mos.Core.ObjectModel;
  using Briretec.Mos.Core.Collections;
  using Briretec.Mos.Stores.Influx;
  using Briretec.Mos.Stores.Influx.Addresses;
  using Briretec.Mos.Stores.Influx.DataAddresses;
  using Briretec.Mos.Stores.Pgsql;
  using Briretec.Mos.Stores.MsSql;
  using Briretec.Mos.Stores.Rest;

  /// <summary>
  /// The class is static, so all of its state is the TypeMapping table plus the constants. The
  /// runtime runs the static constructor once and makes other threads wait until it finishes, so a
  /// reader never sees a half-filled table. If any Add call in the constructor throws, the runtime
  /// wraps the error in a TypeInitializationException, and every later use of the class fails in
  /// the same way.
  /// </summary>
  public static class MonStoresJsonBinderHelper
  {
    /// <summary>
    /// The field initializer runs before the static constructor body, so this instance already
    /// exists when the first Add call reaches it. The readonly modifier fixes only the reference;
    /// the entries are whatever the static constructor adds.
    /// </summary>
    public static readonly MonTwoWayDictionary<string, Type> TypeMapping =
      new MonTwoWayDictionary<string, Type>();

    // #####   Mongo mappings    #####

    public const string MONGO_STORE_TYPE_SHORT_NAME =
      "mgstore";

    /// <summary>
    /// This is the key for MonMongoStoreHashAddress. The array and prototype keys in the
    /// constructor ("mghasha[]", "mghashaProt" and "mghashaProt[]") are separate literals that copy
    /// this text. If you rename this constant, you must change those literals too, or they keep the
    /// old prefix.
    /// </summary>
    public const string  MONGO_HASH_ADDRESS_TYPE_SHORT_NAME =
      "mghasha";

    /// <summary>
    /// This is the key for MonMongoStoreCustomAddress. It follows the same pattern: the constant
    /// names the plain type, and hand-written literals with "[]", "Prot" and "Prot[]" name the
    /// other three forms.
    /// </summary>
    public const string  MONGO_CUSTOM_ADDRESS_TYPE_SHORT_NAME =
      "mgcusta";

    // #####   Influx.json mappings    #####

    public const string  INFLUX_STORE_SHORT_NAME =
      "infstore";

    /// <summary>
    /// This is the key for MonInfluxStoreHashAddress. Each Influx constant here names exactly one
    /// plain type, and the static constructor adds the array and prototype forms under literals
    /// built from the same text.
    /// </summary>
    public const string  INFLUX_HASH_ADDRESS_TYPE_SHORT_NAME =
      "infhasha";

    /// <summary>
    /// This is the key for MonInfluxStorePathAddress. Path addresses appear for Influx and the SQL
    /// stores, but not in the Mongo group.
    /// </summary>
    public const string  INFLUX_PATH_ADDRESS_TYPE_SHORT_NAME =
      "infpatha";

    /// <summary>
    /// This is the key for MonInfluxStoreCustomAddress, which is added in the constructor with its
    /// array, prototype and prototype-array forms.
    /// </summary>
    public const string  INFLUX_CUSTOM_ADDRESS_TYPE_SHORT_NAME =
      "infcusta";

    /// <summary>
    /// This is the key for MonInfluxConnector. Connector names use the "infc" prefix seen in the
    /// next two constants, rather than the "inf" store prefix.
    /// </summary>
    public const string  INFLUX_CONNECTOR_SHORT_NAME =
      "infconn";

    /// <summary>
    /// This is the key for MonInfluxConnectorTagAddress. Its prototype form is registered as
    /// "infctagaProt".
    /// </summary>
    public const string  INFLUX_CONNECTOR_SHORT_TAG_ADDRESS_NAME =
      "infctaga";

    /// <summary>
    /// This is the key for MonInfluxConnectorTagAddressTuple, not for a separate pair type. Its
    /// array form is "infcpair[]".
    /// </summary>
    public const string  INFLUX_CONNECTOR_SHORT_TUPLE_NAME =
      "infcpair";

    // #####   Postgres.json mappings    #####

    public const string  PGSQL_STORE_SHORT_NAME =
      "pgsqlstore";

    /// <summary>
    /// This is the key for MonPgsqlStoreHashAddress. These keys are distinct from the "pg-"
    /// data-connector names that MappingUtils registers later in the constructor.
    /// </summary>
    public const string  PGSQL_HASH_ADDRESS_TYPE_SHORT_NAME =
      "pgsqlhasha";

    /// <summary>
    /// This is the key for MonPgsqlStorePathAddress. It is added with the usual four forms.
    /// </summary>
    public const string  PGSQL_PATH_ADDRESS_TYPE_SHORT_NAME =
      "pgsqlpatha";

    /// <summary>
    /// This is the key for MonPgsqlStoreCustomAddress. Its prototype array form is
    /// "pgsqlcustaProt[]".
    /// </summary>
    public const string  PGSQL_CUSTOM_ADDRESS_TYPE_SHORT_NAME =
      "pgsqlcusta";

    // #####   Rest.json mappings    #####

    public const string  HTTP_HEADER_MAP_SHORT_NAME =
      "httpheadermap";

    /// <summary>
    /// This is the key for MonRestStoreProvider, which gets all four forms. The header-map name
    /// above maps only MonHttpHeaderMap itself, with no array or prototype entry.
    /// </summary>
    public const string  REST_STORE_SHORT_NAME =
      "reststore";

    /// <summary>
    /// This is the key for MonRestStoreNotUsedAddress. It is added in four forms like the other
    /// address types.
    /// </summary>
    public const string  REST_STORE_SHORT_NOT_USED_ADDRESS_NAME =
      "restnotuseda";

    // #####   SqlServer.json mappings    #####

    public const string  MSSQL_STORE_SHORT_NAME =
      "mssqlstore";

    /// <summary>
    /// This is the key for MonMsSqlStoreHashAddress. It follows the same prefix-plus-suffix scheme
    /// as the other SQL stores.
    /// </summary>
    public const string  MSSQL_HASH_ADDRESS_TYPE_SHORT_NAME =
      "mssqlhasha";

     /// <summary>
     /// This is the key for MonMsSqlStorePathAddress. Its hand-written companions are
     /// "mssqlpatha[]", "mssqlpathaProt" and "mssqlpathaProt[]".
     /// </summary>
     public const string  MSSQL_PATH_ADDRESS_TYPE_SHORT_NAME =
      "mssqlpatha";

    /// <summary>
    /// This is the key for MonMsSqlStoreCustomAddress. It is added with its array and prototype
    /// forms.
    /// </summary>
    public const string  MSSQL_CUSTOM_ADDRESS_TYPE_SHORT_NAME =
      "mssqlcusta";

    // #####   Oracle.json mappings    #####

    public const string  ORACLE_STORE_SHORT_NAME =
      "oraclestore";

    /// <summary>
    /// This is the key for MonOracleStoreHashAddress. The Oracle group mirrors the MS SQL group
    /// entry for entry, with the "oracle" prefix.
    /// </summary>
    public const string  ORACLE_HASH_ADDRESS_TYPE_SHORT_NAME =
      "oraclehasha";

     /// <summary>
     /// This is the key for MonOracleStorePathAddress. It is added with its array and prototype
     /// forms.
     /// </summary>
     public const string  ORACLE_PATH_ADDRESS_TYPE_SHORT_NAME =
      "oraclepatha";

    /// <summary>
    /// This is the key for MonOracleStoreCustomAddress. Its prototype form is "oraclecustaProt".
    /// </summary>
    public const string  ORACLE_CUSTOM_ADDRESS_TYPE_SHORT_NAME =
      "oraclecusta";

    // #####   MySql.json mappings    #####

    public const string  MYSQL_STORE_SHORT_NAME =
      "mysqlstore";

    /// <summary>
    /// This is the key for MonMySqlStoreHashAddress. The MySQL group uses the same four-form
    /// pattern as the other SQL stores.
    /// </summary>
    public const string  MYSQL_HASH_ADDRESS_TYPE_SHORT_NAME =
      "mysqlhasha";

     /// <summary>
     /// This is the key for MonMySqlStorePathAddress. It is added with its array and prototype
     /// forms.
     /// </summary>
     public const string  MYSQL_PATH_ADDRESS_TYPE_SHORT_NAME =
      "mysqlpatha";

    /// <summary>
    /// This is the key for MonMySqlStoreCustomAddress, the last constant. Data-connector names have
    /// no constants; they appear only as the literal base names passed to MappingUtils.
    /// </summary>
    public const string  MYSQL_CUSTOM_ADDRESS_TYPE_SHORT_NAME =
      "mysqlcusta";      

    // #  Explicit mappings
    
    static MonStoresJsonBinderHelper()
    {      
      #region Mongo related type mappings

      // MonMongoStoreProvider
      TypeMapping.Add(
        MONGO_STORE_TYPE_SHORT_NAME,
        typeof(MonMongoStoreProvider));

      // MonMongoStoreProvider[]
      TypeMapping.Add(
        "mgstore[]",
        typeof(MonMongoStoreProvider[]));

      // MonMongoStoreProviderPrototype
      TypeMapping.Add(
        "mgstoreProt",
        typeof(MonMongoStoreProviderPrototype));

      // MonMongoStoreProviderPrototype[]
      TypeMapping.Add(
        "mgstoreProt[]",
        typeof(MonMongoStoreProviderPrototype[]));

      // MonMongoStoreHashAddress
      TypeMapping.Add(
        MONGO_HASH_ADDRESS_TYPE_SHORT_NAME,
        typeof(MonMongoStoreHashAddress));

      // MonMongoStoreHashAddress[]
      TypeMapping.Add(
        "mghasha[]",
        typeof(MonMongoStoreHashAddress[]));

      // MonMongoStoreHashAddressPrototype
      TypeMapping.Add(
        "mghashaProt",
        typeof(MonMongoStoreHashAddressPrototype));

      // MonMongoStoreHashAddressPrototype[]
      TypeMapping.Add(
        "mghashaProt[]",
        typeof(MonMongoStoreHashAddressPrototype[]));

      // MonMongoStoreCustomAddress
      TypeMapping.Add(
        MONGO_CUSTOM_ADDRESS_TYPE_SHORT_NAME,
        typeof(MonMongoStoreCustomAddress));

      // MonMongoStoreCustomAddress[]
      TypeMapping.Add(
        "mgcusta[]",
        typeof(MonMongoStoreCustomAddress[]));

      // MonMongoStoreCustomAddressPrototype
      TypeMapping.Add(
        "mgcustaProt",
        typeof(MonMongoStoreCustomAddressPrototype));

      // MonMongoStoreCustomAddressPrototype[]
      TypeMapping.Add(
        "mgcustaProt[]",
        typeof(MonMongoStoreCustomAddressPrototype[]));

      #endregion      
      #region Influx related type mappings

      // MonInfluxStoreProvider
      TypeMapping.Add(
        INFLUX_STORE_SHORT_NAME,
        typeof(MonInfluxStoreProvider));

      // MonInfluxStoreProvider[]
      TypeMapping.Add(
        "infstore[]",
        typeof(MonInfluxStoreProvider[]));

      // MonInfluxStoreProviderPrototype
      TypeMapping.Add(
        "infstoreProt",
        typeof(MonInfluxStoreProviderPrototype));

      // MonInfluxStoreProviderPrototype[]
      TypeMapping.Add(
        "infstoreProt[]",
        typeof(MonInfluxStoreProviderPrototype[]));

      // MonInfluxStoreHashAddress
      TypeMapping.Add(
        INFLUX_HASH_ADDRESS_TYPE_SHORT_NAME,
        typeof(MonInfluxStoreHashAddress));

      // MonInfluxStoreHashAddress[]
      TypeMapping.Add(
        "infhasha[]",
        typeof(MonInfluxStoreHashAddress[]));

      // MonInfluxStoreHashAddressPrototype
      TypeMapping.Add(
        "infhashaProt",
        typeof(MonInfluxStoreHashAddressPrototype));

      // MonInfluxStoreHashAddressPrototype[]
      TypeMapping.Add(
        "infhashaProt[]",
        typeof(MonInfluxStoreHashAddressPrototype[]));

      // MonInfluxStorePathAddress
      TypeMapping.Add(
        INFLUX_PATH_ADDRESS_TYPE_SHORT_NAME,
        typeof(MonInfluxStorePathAddress));

      // MonInfluxStorePathAddress[]
      TypeMapping.Add(
        "infpatha[]",
        typeof(MonInfluxStorePathAddress[]));

      // MonInfluxStorePathAddressPrototype
      TypeMapping.Add(
        "infpathaProt",
        typeof(MonInfluxStorePathAddressPrototype));

      // MonInfluxStorePathAddressPrototype[]
      TypeMapping.Add(
        "infpathaProt[]",
        typeof(MonInfluxStorePathAddressPrototype[]));

      // MonInfluxStoreCustomAddress
      TypeMapping.Add(
        INFLUX_CUSTOM_ADDRESS_TYPE_SHORT_NAME,
        typeof(MonInfluxStoreCustomAddress));

      // MonInfluxStoreCustomAddress[]
      TypeMapping.Add(
        "infcusta[]",
        typeof(MonInfluxStoreCustomAddress[]));

      // MonInfluxStoreCustomAddressPrototype
      TypeMapping.Add(
        "infcustaProt",
        typeof(MonInfluxStoreCustomAddressPrototype));

      // MonInfluxStoreCustomAddressPrototype[]
      TypeMapping.Add(
        "infcustaProt[]",
        typeof(MonInfluxStoreCustomAddressPrototype[]));

      // MonInfluxConnector
      TypeMapping.Add(
        INFLUX_CONNECTOR_SHORT_NAME,        
        typeof(MonInfluxConnector));

      // MonInfluxConnector[]
      TypeMapping.Add(
        "infconn[]",
        typeof(MonInfluxConnector[]));

      // MonInfluxConnectorPrototype
      TypeMapping.Add(
        "infconnProt",
        typeof(MonInfluxConnectorPrototype));

      // MonInfluxConnectorPrototype[]
      TypeMapping.Add(
        "infconnProt[]",
        typeof(MonInfluxConnectorPrototype[]));

      // MonInfluxConnectorTagAddress
      TypeMapping.Add(
        INFLUX_CONNECTOR_SHORT_TAG_ADDRESS_NAME,
        typeof(MonInfluxConnectorTagAddress));

      // MonInfluxConnectorTagAddress[]
      TypeMapping.Add(
        "infctaga[]",
        typeof(MonInfluxConnectorTagAddress[]));

      // MonInfluxConnectorTagAddressPrototype
      TypeMapping.Add(
        "infctagaProt",
        typeof(MonInfluxConnectorTagAddressPrototype));

      // MonInfluxConnectorTagAddressPrototype[]
      TypeMapping.Add(
        "infctagaProt[]",
        typeof(MonInfluxConnectorTagAddressPrototype[]));

      // MonInfluxConnectorTagAddressTuple
      TypeMapping.Add(
        INFLUX_CONNECTOR_SHORT_TUPLE_NAME,
        typeof(MonInfluxConnectorTagAddressTuple));

      // MonInfluxConnectorTagAddressTuple[]
      TypeMapping.Add(
        "infcpair[]",
        typeof(MonInfluxConnectorTagAddressTuple[]));

      // MonInfluxConnectorTagAddressTuplePrototype
      TypeMapping.Add(
        "infcpairProt",
        typeof(MonInfluxConnectorTagAddressTuplePrototype));

      // MonInfluxConnectorTagAddressTuplePrototype[]
      TypeMapping.Add(
        "infcpairProt[]",
        typeof(MonInfluxConnectorTagAddressTuplePrototype[]));

      #endregion
      #region Pgsql related type mappings

      // MonPgsqlStoreProvider
      TypeMapping.Add(
        PGSQL_STORE_SHORT_NAME,
        typeof(MonPgsqlStoreProvider));

      // MonPgsqlStoreProvider[]
      TypeMapping.Add(
        "pgsqlstore[]",
        typeof(MonPgsqlStoreProvider[]));

      // MonPgsqlStoreProviderPrototype
      TypeMapping.Add(
        "pgsqlstoreProt",
        typeof(MonPgsqlStoreProviderPrototype));

      // MonPgsqlStoreProviderPrototype[]
      TypeMapping.Add(
        "pgsqlstoreProt[]",
        typeof(MonPgsqlStoreProviderPrototype[]));

      // MonPgsqlStoreHashAddress
      TypeMapping.Add(
        PGSQL_HASH_ADDRESS_TYPE_SHORT_NAME,
        typeof(MonPgsqlStoreHashAddress));

      // MonPgsqlStoreHashAddress[]
      TypeMapping.Add(
        "pgsqlhasha[]",
        typeof(MonPgsqlStoreHashAddress[]));

      // MonPgsqlStoreHashAddressPrototype
      TypeMapping.Add(
        "pgsqlhashaProt",
        typeof(MonPgsqlStoreHashAddressPrototype));

      // MonPgsqlStoreHashAddressPrototype[]
      TypeMapping.Add(
        "pgsqlhashaProt[]",
        typeof(MonPgsqlStoreHashAddressPrototype[]));

      // MonPgsqlStorePathAddress
      TypeMapping.Add(
        PGSQL_PATH_ADDRESS_TYPE_SHORT_NAME,
        typeof(MonPgsqlStorePathAddress));

      // MonPgsqlStorePathAddress[]
      TypeMapping.Add(
        "pgsqlpatha[]",
        typeof(MonPgsqlStorePathAddress[]));

      // MonPgsqlStorePathAddressPrototype
      TypeMapping.Add(
        "pgsqlpathaProt",
        typeof(MonPgsqlStorePathAddressPrototype));

      // MonPgsqlStorePathAddressPrototype[]
      TypeMapping.Add(
        "pgsqlpathaProt[]",
        typeof(MonPgsqlStorePathAddressPrototype[]));

      // MonPgsqlStoreCustomAddress
      TypeMapping.Add(
        PGSQL_CUSTOM_ADDRESS_TYPE_SHORT_NAME,
        typeof(MonPgsqlStoreCustomAddress));

      // MonPgsqlStoreCustomAddress[]
      TypeMapping.Add(
        "pgsqlcusta[]",
        typeof(MonPgsqlStoreCustomAddress[]));

      // MonPgsqlStoreCustomAddressPrototype
      TypeMapping.Add(
        "pgsqlcustaProt",
        typeof(MonPgsqlStoreCustomAddressPrototype));

      // MonPgsqlStoreCustomAddressPrototype[]
      TypeMapping.Add(
        "pgsqlcustaProt[]",
        typeof(MonPgsqlStoreCustomAddressPrototype[]));

      #endregion      
      #region Rest related type mappings

      // MonHttpHeaderMap
      TypeMapping.Add(
        HTTP_HEADER_MAP_SHORT_NAME,
        typeof(MonHttpHeaderMap));

      // MonRestStoreProvider
      TypeMapping.Add(
        REST_STORE_SHORT_NAME,
        typeof(MonRestStoreProvider));

      // MonRestStoreProvider[]
      TypeMapping.Add(
        "reststore[]",
        typeof(MonRestStoreProvider[]));

      // MonRestStoreProviderPrototype
      TypeMapping.Add(
        "reststoreProt",
        typeof(MonRestStoreProviderPrototype));

      // MonRestStoreProviderPrototype[]
      TypeMapping.Add(
        "reststoreProt[]",
        typeof(MonRestStoreProviderPrototype[]));

      // MonRestStoreNotUsedAddress
      TypeMapping.Add(
        REST_STORE_SHORT_NOT_USED_ADDRESS_NAME,
        typeof(MonRestStoreNotUsedAddress));

      // MonRestStoreNotUsedAddress[]
      TypeMapping.Add(
        "restnotuseda[]",
        typeof(MonRestStoreNotUsedAddress[]));

      // MonRestStoreNotUsedAddressPrototype
      TypeMapping.Add(
        "restnotusedaProt",
        typeof(MonRestStoreNotUsedAddressPrototype));

      // MonRestStoreNotUsedAddressPrototype[]
      TypeMapping.Add(
        "restnotusedaProt[]",
        typeof(MonRestStoreNotUsedAddressPrototype[]));

      #endregion      
      #region MSSqlServer related type mappings

      // MonMsSqlStoreProvider
      TypeMapping.Add(
        MSSQL_STORE_SHORT_NAME,
        typeof(MonMsSqlStoreProvider));

      // MonMsSqlStoreProvider[]
      TypeMapping.Add(
        "mssqlstore[]",
        typeof(MonMsSqlStoreProvider[]));

      // MonMsSqlStoreProviderPrototype
      TypeMapping.Add(
        "mssqlstoreProt",
        typeof(MonMsSqlStoreProviderPrototype));

      // MonMsSqlStoreProviderPrototype[]
      TypeMapping.Add(
        "mssqlstoreProt[]",
        typeof(MonMsSqlStoreProviderPrototype[]));

      // MonMsSqlStoreHashAddress
      TypeMapping.Add(
        MSSQL_HASH_ADDRESS_TYPE_SHORT_NAME,
        typeof(MonMsSqlStoreHashAddress));

      // MonMsSqlStoreHashAddress[]
      TypeMapping.Add(
        "mssqlhasha[]",
        typeof(MonMsSqlStoreHashAddress[]));

      // MonMsSqlStoreHashAddressPrototype
      TypeMapping.Add(
        "mssqlhashaProt",
        typeof(MonMsSqlStoreHashAddressPrototype));

      // MonMsSqlStoreHashAddressPrototype[]
      TypeMapping.Add(
        "mssqlhashaProt[]",
        typeof(MonMsSqlStoreHashAddressPrototype[]));

      // MonMsSqlStorePathAddress
      TypeMapping.Add(
        MSSQL_PATH_ADDRESS_TYPE_SHORT_NAME,
        typeof(MonMsSqlStorePathAddress));

      // MonMsSqlStorePathAddress[]
      TypeMapping.Add(
        "mssqlpatha[]",
        typeof(MonMsSqlStorePathAddress[]));

      // MonMsSqlStorePathAddressPrototype
      TypeMapping.Add(
        "mssqlpathaProt",
        typeof(MonMsSqlStorePathAddressPrototype));

      // MonMsSqlStorePathAddressPrototype[]
      TypeMapping.Add(
        "mssqlpathaProt[]",
        typeof(MonMsSqlStorePathAddressPrototype[]));

      // MonMsSqlStoreCustomAddress
      TypeMapping.Add(
        MSSQL_CUSTOM_ADDRESS_TYPE_SHORT_NAME,
        typeof(MonMsSqlStoreCustomAddress));

      // MonMsSqlStoreCustomAddress[]
      TypeMapping.Add(
        "mssqlcusta[]",
        typeof(MonMsSqlStoreCustomAddress[]));

      // MonMsSqlStoreCustomAddressPrototype
      TypeMapping.Add(
        "mssqlcustaProt",
        typeof(MonMsSqlStoreCustomAddressPrototype));

      // MonMsSqlStoreCustomAddressPrototype[]
      TypeMapping.Add(
        "mssqlcustaProt[]",
        typeof(MonMsSqlStoreCustomAddressPrototype[]));

      #endregion      
      #region Oracle related type mappings

      // MonOracleStoreProvider
      TypeMapping.Add(
        ORACLE_STORE_SHORT_NAME,
        typeof(MonOracleStoreProvider));

      // MonOracleStoreProvider[]
      TypeMapping.Add(
        "oraclestore[]",
        typeof(MonOracleStoreProvider[]));

      // MonOracleStoreProviderPrototype
      TypeMapping.Add(
        "oraclestoreProt",
        typeof(MonOracleStoreProviderPrototype));

      // MonOracleStoreProviderPrototype[]
      TypeMapping.Add(
        "oraclestoreProt[]",
        typeof(MonOracleStoreProviderPrototype[]));

      // MonOracleStoreHashAddress
      TypeMapping.Add(
        ORACLE_HASH_ADDRESS_TYPE_SHORT_NAME,
        typeof(MonOracleStoreHashAddress));

      // MonOracleStoreHashAddress[]
      TypeMapping.Add(
        "oraclehasha[]",
        typeof(MonOracleStoreHashAddress[]));

      // MonOracleStoreHashAddressPrototype
      TypeMapping.Add(
        "oraclehashaProt",
        typeof(MonOracleStoreHashAddressPrototype));

      // MonOracleStoreHashAddressPrototype[]
      TypeMapping.Add(
        "oraclehashaProt[]",
        typeof(MonOracleStoreHashAddressPrototype[]));

      // MonOracleStorePathAddress
      TypeMapping.Add(
        ORACLE_PATH_ADDRESS_TYPE_SHORT_NAME,
        typeof(MonOracleStorePathAddress));

      // MonOracleStorePathAddress[]
      TypeMapping.Add(
        "oraclepatha[]",
        typeof(MonOracleStorePathAddress[]));

      // MonOracleStorePathAddressPrototype
      TypeMapping.Add(
        "oraclepathaProt",
        typeof(MonOracleStorePathAddressPrototype));

      // MonOracleStorePathAddressPrototype[]
      TypeMapping.Add(
        "oraclepathaProt[]",
        typeof(MonOracleStorePathAddressPrototype[]));

      // MonOracleStoreCustomAddress
      TypeMapping.Add(
        ORACLE_CUSTOM_ADDRESS_TYPE_SHORT_NAME,
        typeof(MonOracleStoreCustomAddress));

      // MonOracleStoreCustomAddress[]
      TypeMapping.Add(
        "oraclecusta[]",
        typeof(MonOracleStoreCustomAddress[]));

      // MonOracleStoreCustomAddressPrototype
      TypeMapping.Add(
        "oraclecustaProt",
        typeof(MonOracleStoreCustomAddressPrototype));

      // MonOracleStoreCustomAddressPrototype[]
      TypeMapping.Add(
        "oraclecustaProt[]",
        typeof(MonOracleStoreCustomAddressPrototype[]));

      #endregion
      #region Mysql related type mappings

      // MonMySqlStoreProvider
      TypeMapping.Add(
        MYSQL_STORE_SHORT_NAME,
        typeof(MonMySqlStoreProvider));

      // MonMySqlStoreProvider[]
      TypeMapping.Add(
        "mysqlstore[]",
        typeof(MonMySqlStoreProvider[]));

      // MonMySqlStoreProviderPrototype
      TypeMapping.Add(
        "mysqlstoreProt",
        typeof(MonMySqlStoreProviderPrototype));

      // MonMySqlStoreProviderPrototype[]
      TypeMapping.Add(
        "mysqlstoreProt[]",
        typeof(MonMySqlStoreProviderPrototype[]));

      // MonMySqlStoreHashAddress
      TypeMapping.Add(
        MYSQL_HASH_ADDRESS_TYPE_SHORT_NAME,
        typeof(MonMySqlStoreHashAddress));

      // MonMySqlStoreHashAddress[]
      TypeMapping.Add(
        "mysqlhasha[]",
        typeof(MonMySqlStoreHashAddress[]));

      // MonMySqlStoreHashAddressPrototype
      TypeMapping.Add(
        "mysqlhashaProt",
        typeof(MonMySqlStoreHashAddressPrototype));

      // MonMySqlStoreHashAddressPrototype[]
      TypeMapping.Add(
        "mysqlhashaProt[]",
        typeof(MonMySqlStoreHashAddressPrototype[]));

      // MonMySqlStorePathAddress
      TypeMapping.Add(
        MYSQL_PATH_ADDRESS_TYPE_SHORT_NAME,
        typeof(MonMySqlStorePathAddress));

      // MonMySqlStorePathAddress[]
      TypeMapping.Add(
        "mysqlpatha[]",
        typeof(MonMySqlStorePathAddress[]));

      // MonMySqlStorePathAddressPrototype
      TypeMapping.Add(
        "mysqlpathaProt",
        typeof(MonMySqlStorePathAddressPrototype));

      // MonMySqlStorePathAddressPrototype[]
      TypeMapping.Add(
        "mysqlpathaProt[]",
        typeof(MonMySqlStorePathAddressPrototype[]));

      // MonMySqlStoreCustomAddress
      TypeMapping.Add(
        MYSQL_CUSTOM_ADDRESS_TYPE_SHORT_NAME,
        typeof(MonMySqlStoreCustomAddress));

      // MonMySqlStoreCustomAddress[]
      TypeMapping.Add(
        "mysqlcusta[]",
        typeof(MonMySqlStoreCustomAddress[]));

      // MonMySqlStoreCustomAddressPrototype
      TypeMapping.Add(
        "mysqlcustaProt",
        typeof(MonMySqlStoreCustomAddressPrototype));

      // MonMySqlStoreCustomAddressPrototype[]
      TypeMapping.Add(
        "mysqlcustaProt[]",
        typeof(MonMySqlStoreCustomAddressPrototype[]));

      #endregion      

      // Data connector types      
      MappingUtils(
        "column-info",
        typeof(MonColumnInfo),
        typeof(MonColumnInfo[]));      

      // Only one type is passed here, so exactly one key is made.
      // MonValueCollection<MonColumnInfo> is a closed generic type, not an array, so it becomes
      // "column-info-col". It would become "column-info-col_prot" only if that type is assignable
      // to IMonObjectPrototype.
      MappingUtils(
        "column-info-col",
        typeof(MonValueCollection<MonColumnInfo>));

      // Two types give two keys. If MonColumnSet is not a prototype, they are "column-set" and
      // "column-set[]", matching how the "column-info" call above handles MonColumnInfo.
      MappingUtils(
        "column-set",
        typeof(MonColumnSet),
        typeof(MonColumnSet[]));      

      // Here is a worked example, assuming only the two Prototype types implement
      // IMonObjectPrototype. MonPostgresChannel becomes "pg-channel", its array becomes
      // "pg-channel[]", MonPostgresChannelPrototype becomes "pg-channel_prot", and its array
      // becomes "pg-channel_prot[]". The suffix here is "_prot", not the "Prot" used in the
      // hand-written entries above.
      MappingUtils(
        "pg-channel",
        typeof(MonPostgresChannel),
        typeof(MonPostgresChannel[]),
        typeof(MonPostgresChannelPrototype),
        typeof(MonPostgresChannelPrototype[]));

      // This uses the same four-type shape as the channel call, so it yields up to four "pg-tsds"
      // keys that differ only in their "_prot" and "[]" suffixes.
      MappingUtils(
        "pg-tsds",
        typeof(MonPostgresTimeStampedSql),
        typeof(MonPostgresTimeStampedSql[]),
        typeof(MonPostgresTimeStampedSqlPrototype),
        typeof(MonPostgresTimeStampedSqlPrototype[]));

      // This registers the custom SQL type and its prototype, in plain and array form, under the
      // base name "pg-cq".
      MappingUtils(
        "pg-cq",
        typeof(MonPostgresCustomSql),
        typeof(MonPostgresCustomSql[]),
        typeof(MonPostgresCustomSqlPrototype),
        typeof(MonPostgresCustomSqlPrototype[]));
      
      // This registers the columnar address type under "pg-dsa". Like every four-type call, the
      // keys stay distinct only while the prototype type, and not the plain type, is assignable to
      // IMonObjectPrototype.
      MappingUtils(
        "pg-dsa",
        typeof(MonPostgresColumnarAddress),
        typeof(MonPostgresColumnarAddress[]),
        typeof(MonPostgresColumnarAddressPrototype),
        typeof(MonPostgresColumnarAddressPrototype[]));
      
      // This adds the Postgres variable type and its prototype, with both array forms, under
      // "pg-var".
      MappingUtils(
        "pg-var",
        typeof(MonPostgresVariable),
        typeof(MonPostgresVariable[]),
        typeof(MonPostgresVariablePrototype),
        typeof(MonPostgresVariablePrototype[]));
      
      // The Influx 2X calls repeat the Postgres set (channel, tsds, cq, dsa, var) with the
      // "inf2x-" prefix, so the two families never share a key.
      MappingUtils(
        "inf2x-channel",
        typeof(MonInflux2XChannel),
        typeof(MonInflux2XChannel[]),
        typeof(MonInflux2XChannelPrototype),
        typeof(MonInflux2XChannelPrototype[]));

      // This registers the Influx 2X time-stamped SQL types under "inf2x-tsds".
      MappingUtils(
        "inf2x-tsds",
        typeof(MonInflux2XTimeStampedSql),
        typeof(MonInflux2XTimeStampedSql[]),
        typeof(MonInflux2XTimeStampedSqlPrototype),
        typeof(MonInflux2XTimeStampedSqlPrototype[]));

      // This registers the Influx 2X custom SQL types under "inf2x-cq".
      MappingUtils(
        "inf2x-cq",
        typeof(MonInflux2XCustomSql),
        typeof(MonInflux2XCustomSql[]),
        typeof(MonInflux2XCustomSqlPrototype),
        typeof(MonInflux2XCustomSqlPrototype[]));
      
      // This registers the Influx 2X columnar address types under "inf2x-dsa".
      MappingUtils(
        "inf2x-dsa",
        typeof(MonInflux2XColumnarAddress),
        typeof(MonInflux2XColumnarAddress[]),
        typeof(MonInflux2XColumnarAddressPrototype),
        typeof(MonInflux2XColumnarAddressPrototype[]));

      // This registers the Influx 2X variable types under "inf2x-var".
      MappingUtils(
        "inf2x-var",
        typeof(MonInflux2XVariable),
        typeof(MonInflux2XVariable[]),
        typeof(MonInflux2XVariablePrototype),
        typeof(MonInflux2XVariablePrototype[]));

      // The ODBC calls repeat the same five-part set with the "odbc-" prefix.
      MappingUtils(
        "odbc-channel",
        typeof(MonOdbcChannel),
        typeof(MonOdbcChannel[]),
        typeof(MonOdbcChannelPrototype),
        typeof(MonOdbcChannelPrototype[]));

      // This registers the ODBC time-stamped SQL types under "odbc-tsds".
      MappingUtils(
        "odbc-tsds",
        typeof(MonOdbcTimeStampedSql),
        typeof(MonOdbcTimeStampedSql[]),
        typeof(MonOdbcTimeStampedSqlPrototype),
        typeof(MonOdbcTimeStampedSqlPrototype[]));

      // This registers the ODBC custom SQL types under "odbc-cq".
      MappingUtils(
        "odbc-cq",
        typeof(MonOdbcCustomSql),
        typeof(MonOdbcCustomSql[]),
        typeof(MonOdbcCustomSqlPrototype),
        typeof(MonOdbcCustomSqlPrototype[]));

      // This registers the ODBC columnar address types under "odbc-dsa".
      MappingUtils(
        "odbc-dsa",
        typeof(MonOdbcColumnarAddress),
        typeof(MonOdbcColumnarAddress[]),
        typeof(MonOdbcColumnarAddressPrototype),
        typeof(MonOdbcColumnarAddressPrototype[]));
        
      // This registers the ODBC variable types under "odbc-var".
      MappingUtils(
        "odbc-var",
        typeof(MonOdbcVariable),
        typeof(MonOdbcVariable[]),
        typeof(MonOdbcVariablePrototype),
        typeof(MonOdbcVariablePrototype[]));

      // The REST connector set differs from the SQL-style ones: it has a requester, a columnar
      // address, JSON-path and XML-path addresses, headers and parameters.
      MappingUtils(
        "rest-channel",
        typeof(MonRestChannel),
        typeof(MonRestChannel[]),
        typeof(MonRestChannelPrototype),
        typeof(MonRestChannelPrototype[]));

      // This registers the REST requester types under "rest-request".
      MappingUtils(
        "rest-request",
        typeof(MonRestRequester),
        typeof(MonRestRequester[]),
        typeof(MonRestRequesterPrototype),
        typeof(MonRestRequesterPrototype[]));
      
      // This registers the REST columnar address types under the base name "rest-csva", not a
      // "-dsa" name.
      MappingUtils(
        "rest-csva",
        typeof(MonRestColumnarAddress),
        typeof(MonRestColumnarAddress[]),
        typeof(MonRestColumnarAddressPrototype),
        typeof(MonRestColumnarAddressPrototype[]));

      // This registers the JSON-path data address types under "rest-jpath".
      MappingUtils(
        "rest-jpath",
        typeof(MonJsonPathDataAddress),
        typeof(MonJsonPathDataAddress[]),
        typeof(MonJsonPathDataAddressPrototype),
        typeof(MonJsonPathDataAddressPrototype[]));

      // This registers the XML-path data address types under "rest-xpath".
      MappingUtils(
        "rest-xpath",
        typeof(MonXmlPathDataAddress),
        typeof(MonXmlPathDataAddress[]),
        typeof(MonXmlPathDataAddressPrototype),
        typeof(MonXmlPathDataAddressPrototype[]));

      // Interfaces go through the same checks:
      // typeof(IMonObjectPrototype).IsAssignableFrom(typeof(IMonRestSharedHeaderPrototype)) is
      // true when that interface extends IMonObjectPrototype. The "-int" base name keeps these
      // keys apart from the concrete header class registered next.
      MappingUtils(
        "rest-header-int",
        typeof(IMonRestSharedHeader),
        typeof(IMonRestSharedHeader[]),
        typeof(IMonRestSharedHeaderPrototype),
        typeof(IMonRestSharedHeaderPrototype[]));

      // This registers the concrete header class under "rest-header", a base name separate from
      // the "rest-header-int" name used for its interface.
      MappingUtils(
        "rest-header",
        typeof(MonRestSharedHeader),
        typeof(MonRestSharedHeader[]),
        typeof(MonRestSharedHeaderPrototype),
        typeof(MonRestSharedHeaderPrototype[]));

      // This registers the interface form of the request parameter. It uses the same "-int"
      // convention as the header interface, so "rest-reqpar-int" and "rest-reqpar" do not collide.
      MappingUtils(
        "rest-reqpar-int",
        typeof(IMonRestParameter),
        typeof(IMonRestParameter[]),
        typeof(IMonRestParameterPrototype),
        typeof(IMonRestParameterPrototype[]));

      // This registers the concrete parameter class and its prototype under "rest-reqpar".
      MappingUtils(
        "rest-reqpar",
        typeof(MonRestParameter),
        typeof(MonRestParameter[]),
        typeof(MonRestParameterPrototype),
        typeof(MonRestParameterPrototype[]));

      // This registers the REST variable types under "rest-var", which completes the REST set.
      MappingUtils(
        "rest-var",
        typeof(MonRestVariable),
        typeof(MonRestVariable[]),
        typeof(MonRestVariablePrototype),
        typeof(MonRestVariablePrototype[]));

      // NestedTables
      MappingUtils(
        "nst-item",
        typeof(MonNsTableItem),
        typeof(MonNsTableItem[]),
        typeof(MonNsTableItemPrototype),
        typeof(MonNsTableItemPrototype[]));      
    }
    
    /// <summary>
    /// This method adds one TypeMapping entry for each type in types, naming it baseName plus an
    /// optional "_prot" and an optional "[]". With an empty params list, nothing is added. Two
    /// types that are both non-arrays and both non-prototypes in one call would produce the same
    /// key, baseName, so each call should pass at most one type of each shape.
    /// </summary>
    private static void MappingUtils(string baseName, params Type[] types)
    {      
      // Each type's key depends only on that type and baseName, so the order of the arguments
      // changes only the order of the Add calls, not the resulting keys.
      foreach( Type t in types )
      {
        // The name is reset for each type so suffixes don't carry over. Without the reset, the
        // second type in "pg-channel" would get "pg-channel[][]".
        string name = baseName;
      
        // Arrays are tested first. An array type is never assignable to IMonObjectPrototype
        // itself, so the prototype check below would not catch prototype arrays.
        if( t.IsArray )
        {
          // Array covariance makes this true when the element type is a reference type assignable
          // to IMonObjectPrototype. For example, MonPostgresChannelPrototype[] passes if its
          // element type does, while an array of a value type never passes.
          if( typeof(IMonObjectPrototype[]).IsAssignableFrom(t) )
          {
            // "_prot" is appended before "[]", so a prototype array reads "pg-channel_prot[]",
            // which is the single prototype key plus the array suffix.
            name += "_prot";
          }          
      
          // Every array gets "[]", whether or not its element type is a prototype.
          name += "[]";
        }      
        else if( typeof(IMonObjectPrototype).IsAssignableFrom(t) )
        {
          // This covers a non-array type, whether class or interface, that implements or extends
          // IMonObjectPrototype.
          name += "_prot";
        }      

        // Each key is added as soon as it is built, so any types added before a failing Add in
        // this loop are already in the table.
        TypeMapping.Add(
          name,
          t);
      }
    }
  }
}
