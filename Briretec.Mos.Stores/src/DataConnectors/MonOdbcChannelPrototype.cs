using Newtonsoft.Json;
using System;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Stores.Common;

namespace Briretec.Mos.Stores.DataConnectors
{
    /// <summary>
    /// Immutable prototype class for an <see cref="MonOdbcChannel">object</see>,
    /// expressing initial state and how to create an <see cref="IMonOdbcChannel">instance</see>
    /// of it.
    /// </summary>
    public class MonOdbcChannelPrototype
        : MonDatabaseChannelPrototype<IMonOdbcChannel>, IMonOdbcChannelPrototype
    {
        #region ctor/cctor

        /// <summary>
        /// Used by Newtonsoft.Json when reading a stored prototype. It sets only the base state, so
        /// the six ODBC settings below are filled afterwards through their public setters.
        /// </summary>
        [JsonConstructor]
        private MonOdbcChannelPrototype
            ( MonTextId originalId,
            IMonObjectPrototype[] childPrototypes,
            MonPrototypeSettings settings )
            : base( originalId, childPrototypes, settings )
        { }

        /// <summary>
        /// Creates a new <see cref="MonOdbcChannelPrototype"/>, based on the <see cref="IMonOdbcChannel"/> passed.
        /// For more details, see <see cref="MonPrototype{T}.MonPrototype(T,MonPrototypeSettings)" />.
        /// </summary>
		public MonOdbcChannelPrototype( IMonOdbcChannel original, MonPrototypeSettings settings )
            : base( original, settings )
        {
            // Copies the six ODBC dialect settings from the live channel. Fill writes back exactly
            // this set, so a setting added here must also be added there, or created channels lose
            // it.
            this.StartIdentQuote = original.StartIdentQuote;
            this.EndIdentQuote = original.EndIdentQuote;
            this.TextQuote = original.TextQuote;
            this.DateTimeFormat = original.DateTimeFormat;
            this.LimitClauseFormat = original.LimitClauseFormat;
            this.LimitClauseLocation = original.LimitClauseLocation;
        }

        #endregion

        #region local methods

        /// <summary>
        /// Creation goes through the owning device group's internal interface. The cast throws
        /// InvalidCastException if the owner does not implement IMonDeviceGroupInternal.
        /// </summary>
        override protected IMonOdbcChannel CreateObject( IMonDeviceGroup owner, MonTextId newId, MonInstanceOptions options )
        {
            return ( (IMonDeviceGroupInternal)owner ).CreateDeviceInternal<MonOdbcChannel>( newId, options );
        }

        #endregion

        #region -- IMonCommonConnectorChannelPrototype Members --
        /// <summary>
        /// Reports this prototype as the ODBC kind. It must agree with the channel's own
        /// ConnectorType so that a copy is matched to the same connector.
        /// </summary>
        public override MonConnectorType ConnectorType => MonConnectorType.Odbc;

        /// <summary>
        /// Base state is filled first, then the ODBC settings are applied on top. This keeps these
        /// values from being replaced by anything the base writes.
        /// </summary>
        override protected void Fill( IMonOdbcChannel newObject )
        {
            base.Fill( newObject );

            newObject.StartIdentQuote = this.StartIdentQuote;
            newObject.EndIdentQuote = this.EndIdentQuote;
            newObject.TextQuote = this.TextQuote;
            newObject.DateTimeFormat = this.DateTimeFormat;
            newObject.LimitClauseFormat = this.LimitClauseFormat;
            newObject.LimitClauseLocation = this.LimitClauseLocation;
        }

        /// <summary>
        /// get StartIdentQuote of the channel instance
        /// </summary>
        public string StartIdentQuote { get; set; }

        /// <summary>
        /// get EndIdentQuote of the channel instance
        /// </summary>
        public string EndIdentQuote { get; set; }

        /// <summary>
        /// get Quote of the channel instance
        /// </summary>
        public string TextQuote { get; set; }

        /// <summary>
        /// Database specific formatting for DateTime
        /// </summary>
        public string DateTimeFormat { get; set; }

        /// <summary>
        /// Database specific format for limit clause
        /// </summary>
        public string LimitClauseFormat { get; set; }

        /// <summary>
        /// Position of the LIMIT clause
        /// </summary>
        public MonLimitLocation LimitClauseLocation { get; set; }

        #endregion // IMonOdbcChannelPrototype Members
    }

}
