using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Stores.Common;
using PostSharp.Patterns.Model;
using PostSharp.Reflection;

namespace Briretec.Mos.Stores.Connectors

{
    /// <summary>
    /// Represents a <typeparamref name="TObject"/> prototype object which is used to create new objects.
    /// </summary>
    [InheritedAutoPropertyInterfaceNonSealedClass(true)]
    public abstract partial class MonDatabaseConnectorPrototype<TObject> : MonSecurityDevicePrototype<TObject>, IMonDataBaseConnectorPrototype, IMonCommonDatabaseConnector
    where TObject : IMonDatabaseConnector
    {

        /// <summary>
        /// Takes the shared database settings from the source connector; derived templates add
        /// their own fields after this base constructor has run.
        /// </summary>
        protected MonDatabaseConnectorPrototype(TObject original, MonPrototypeSettings settings) : base(original, settings)
        {
            this.Host  = original.Host;
            this.Port  = original.Port;
            this.Database  = original.Database;
            this.QueryTemplate  = original.QueryTemplate;
        }

        /// <summary>
        /// Leaves the connection settings empty, so they come from deserialization or from later
        /// property assignments.
        /// </summary>
        protected MonDatabaseConnectorPrototype(MonTextId originalId, IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings) : base(originalId, childPrototypes, settings)
        {
        }

        /// <inheritdoc/>
        protected override void Fill(TObject newObject)
        {
            // Security device settings are applied before the connection settings, so this class's
            // values take precedence on any overlap.
            base.Fill(newObject);

            // Copies the values as they stand, without validation: an empty host or a port of 0
            // reaches the new connector unchanged.
            newObject.Host  = this.Host;
            newObject.Port  = this.Port;
            newObject.Database  = this.Database;
            newObject.QueryTemplate  = this.QueryTemplate;
        }

        string _Host;
        /// <summary>
        /// Gets or sets the <see cref="Host"/> property.
        /// </summary>
        public string Host { get { return _Host; } set { this._Host = value; } }

        int _Port;
        /// <summary>
        /// Gets or sets the <see cref="Port"/> property.
        /// </summary>
        public int Port { get { return _Port; } set { this._Port = value; } }

        string _Database;
        /// <summary>
        /// Gets or sets the <see cref="Database"/> property.
        /// </summary>
        public string Database { get { return _Database; } set { this._Database = value; } }

        string _QueryTemplate;
        /// <summary>
        /// Gets or sets the <see cref="QueryTemplate"/> property.
        /// </summary>
        public string QueryTemplate { get { return _QueryTemplate; } set { this._QueryTemplate = value; } }
    }

}
