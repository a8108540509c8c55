using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Stores.Common;
using Briretec.Mos.Stores.Connectors;
using PostSharp.Patterns.Model;
using PostSharp.Reflection;

namespace Briretec.Mos.Stores.Pgsql

{
    /// <summary>
    /// Represents a <see cref="MonPgsqlConnector"/> prototype object which is used to create new objects.
    /// </summary>
    [InheritedAutoPropertyInterfaceNonSealedClass(true)]
    public partial class MonPgsqlConnectorPrototype : MonDatabaseConnectorPrototype<MonPgsqlConnector>, IMonPgsqlConnectorPrototype, IMonCommonPgsqlConnector, IMonCommonPgsqlPlugin
    {

        /// <summary>
        /// Copies the PostgreSQL-specific settings from the source connector at the time the
        /// template is made; later edits to the source connector do not reach the template.
        /// </summary>
        internal MonPgsqlConnectorPrototype(MonPgsqlConnector original, MonPrototypeSettings settings) : base(original, settings)
        {
            // String settings are shared by reference with the source connector; strings are
            // immutable, so a change on either side cannot alter the other.
            this.TimeColumn  = original.TimeColumn;
            this.TableName  = original.TableName;
            this.WriteBufferSize  = original.WriteBufferSize;
            this.Schema  = original.Schema;
            this.ConnectionTimeout  = original.ConnectionTimeout;
            this.InsertQueryTemplate  = original.InsertQueryTemplate;
            this.HistoricalQueryTemplate  = original.HistoricalQueryTemplate;
        }

        /// <summary>
        /// Used when the template is read back from JSON; the settings below are then set through
        /// their property setters, not copied from a connector.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        private MonPgsqlConnectorPrototype(MonTextId originalId, IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings) : base(originalId, childPrototypes, settings)
        {
        }

        /// <inheritdoc/>
        protected override MonPgsqlConnector CreateObject(IMonDeviceGroup owner, MonTextId newId, MonInstanceOptions options)
        {
            // The cast requires the owner group to implement IMonDeviceGroupInternal; any other
            // group type makes this throw InvalidCastException.
            return ((IMonDeviceGroupInternal)owner).CreateDeviceInternal<MonPgsqlConnector>(newId, options);
        }

        /// <inheritdoc/>
        protected override void Fill(MonPgsqlConnector newObject)
        {
            // The base settings (host, port, database, query template) are filled first, so a
            // value set here for the same property would override them.
            base.Fill(newObject);

            // The values are assigned as they stand, with no checks: a null string or a zero
            // buffer size or timeout passes unchanged to the new connector.
            newObject.TimeColumn  = this.TimeColumn;
            newObject.TableName  = this.TableName;
            newObject.WriteBufferSize  = this.WriteBufferSize;
            newObject.Schema  = this.Schema;
            newObject.ConnectionTimeout  = this.ConnectionTimeout;
            newObject.InsertQueryTemplate  = this.InsertQueryTemplate;
            newObject.HistoricalQueryTemplate  = this.HistoricalQueryTemplate;
        }

        string _TimeColumn;
        /// <summary>
        /// Gets or sets the <see cref="TimeColumn"/> property.
        /// </summary>
        public string TimeColumn { get { return _TimeColumn; } set { this._TimeColumn = value; } }

        string _TableName;
        /// <summary>
        /// Gets or sets the <see cref="TableName"/> property.
        /// </summary>
        public string TableName { get { return _TableName; } set { this._TableName = value; } }

        int _WriteBufferSize;
        /// <summary>
        /// Gets or sets the <see cref="WriteBufferSize"/> property.
        /// </summary>
        public int WriteBufferSize { get { return _WriteBufferSize; } set { this._WriteBufferSize = value; } }

        string _Schema;
        /// <summary>
        /// Gets or sets the <see cref="Schema"/> property.
        /// </summary>
        public string Schema { get { return _Schema; } set { this._Schema = value; } }

        int _ConnectionTimeout;
        /// <summary>
        /// Gets or sets the <see cref="ConnectionTimeout"/> property.
        /// </summary>
        public int ConnectionTimeout { get { return _ConnectionTimeout; } set { this._ConnectionTimeout = value; } }

        string _InsertQueryTemplate;
        /// <summary>
        /// Gets or sets the <see cref="InsertQueryTemplate"/> property.
        /// </summary>
        public string InsertQueryTemplate { get { return _InsertQueryTemplate; } set { this._InsertQueryTemplate = value; } }

        string _HistoricalQueryTemplate;
        /// <summary>
        /// Gets or sets the <see cref="HistoricalQueryTemplate"/> property.
        /// </summary>
        public string HistoricalQueryTemplate { get { return _HistoricalQueryTemplate; } set { this._HistoricalQueryTemplate = value; } }
    }

}
