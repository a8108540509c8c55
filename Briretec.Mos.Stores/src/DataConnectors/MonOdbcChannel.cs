/*
 * Describes an ODBC connector channel that holds the SQL syntax settings for its database:
 * identifier quotes, text quote, date-time format, and the limit clause format and position. The
 * defaults are square-bracket identifiers, single-quoted text, hash-wrapped dates and a "top {0}"
 * limit placed after SELECT. SetupDatabase copies a ready-made syntax option set into these
 * settings through SetupDatabaseInternal. It also chooses a timestamp encoding and pushes it to
 * every requester sub-device. The runtime side comes from MonRuntimeFactory, and parsing an
 * address string is not supported on this channel.
 */
using System;
using System.ComponentModel;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.SubDevice;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Stores.DataConnectors.Addresses;
using Briretec.Mos.Stores.DataConnectors.Runtime;
using Briretec.Mos.Stores.Metadata;

namespace Briretec.Mos.Stores.DataConnectors
{
    [DisplayName("ODBC Connection")]
    [MonObjectMetadata(typeof(MonConnectorMetadata), "OdbcChannelProperties", "ChannelPropertiesOrder")]
    public class MonOdbcChannel : MonConnectorChannel<IMonOdbcChannelPrototype, IMonConnectorAddress>
        , IMonOdbcChannel
    {
        /// <summary>
        /// Each backing field is tied to its public property through RelatedProperties, and its
        /// initializer is the value a new channel starts with.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[] { nameof(StartIdentQuote) })]
        private string _startIdentQuote = "[";

        [MonAspectSettings(RelatedProperties = new[] { nameof(EndIdentQuote) })]
        private string _endIdentQuote = "]";

        [MonAspectSettings(RelatedProperties = new[] { nameof(TextQuote) })]
        private string _textQuote = "'";

        [MonAspectSettings(RelatedProperties = new[] { nameof(DateTimeFormat) })]
        private string _dateTimeFormat = "#{0:yyyy-MM-dd HH:mm:ss}#";

        /// <summary>
        /// Takes the row count as the {0} argument, so a count of 10 gives "top 10".
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[] { nameof(LimitClauseFormat) })]
        private string _limitClauseFormat = "top {0}";

        /// <summary>
        /// AfterSelect suits the default "top {0}" format, which belongs straight after SELECT.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[] { nameof(LimitClauseLocation) })]
        private MonLimitLocation _limitClauseLocation = MonLimitLocation.AfterSelect;

        protected MonOdbcChannel(IMonContext context, MonTextId id, MonInstanceOptions options)
            : base(context, id, options)
        {
        }

        protected MonOdbcChannel(MonTextId id, MonObjectStamp stamp, IMonSubDevice[] subDevices)
            : base(id, stamp, subDevices)
        {
        }

        public override bool HasRuntimeObject => true;

        protected override int DefaultPort => 5432;

        public override IMonOdbcChannelPrototype GetKnownPrototype(MonPrototypeSettings settings)
        {
            // Each call builds a new prototype over this channel with the given settings.
            return new MonOdbcChannelPrototype(this, settings);
        }

        protected override IMonDataAddressPrototype ParseAddressCore(string str, MonPrototypeSettings settings)
        {
            // Address strings cannot be parsed here, so any caller that tries gets a
            // NotSupportedException.
            throw new NotSupportedException();
        }

        protected override IMonRuntimeDeviceBase GetRuntimeInstanceImpl()
        {
            // The factory pairs the runtime interface with this channel instance, and
            // HasRuntimeObject returning true announces that such an object exists.
            return MonRuntimeFactory.CreateInstance<IMonOdbcChannelRuntime, MonOdbcChannel>(this);
        }

        public override MonConnectorType ConnectorType => MonConnectorType.Odbc;

        [MonCallerAccess(IsAllowed = true)]
		[DisplayName("Setup ODBC")]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        private void SetupDatabaseInternal(
            string startIdentQuote
            , string endIdentQuote
            , string dateTimeFormat
            , string limitClauseFormat
            , MonLimitLocation limitLocation
            , MonTimestampOptions timestampOptions
            )
        {
            // Each value is set as the replay of a property update, so the change is recorded.
            MonPropertyCallerInfo.Set(this, nameof(StartIdentQuote), startIdentQuote);
            MonPropertyCallerInfo.Set(this, nameof(EndIdentQuote), endIdentQuote);
            MonPropertyCallerInfo.Set(this, nameof(DateTimeFormat), dateTimeFormat);
            MonPropertyCallerInfo.Set(this, nameof(LimitClauseFormat), limitClauseFormat);
            MonPropertyCallerInfo.Set(this, nameof(LimitClauseLocation), limitLocation);
            // Only sub-devices that are requesters take the timestamp option, and every other
            // sub-device is left unchanged. With no sub-devices, only the channel's own settings
            // change.
            foreach (var subDevice in SubDevices)
            {
                if (subDevice is IMonAbstractRequester requester)
                {
                    MonPropertyCallerInfo.Set(requester, nameof(requester.TimestampOptions), timestampOptions);
                }
            }
        }

        /// <summary>
        /// Turns a syntax option set into channel settings. TextQuote is not among the values
        /// passed on, so it keeps its current value.
        /// </summary>
        public void SetupDatabase(IMonExpressionDisplayOptions options)
        {
            // None is the fallback for any option set other than the SQLite and Excel ones.
            var timestampOptions = MonTimestampOptions.None;
            if (options == MonMutableSyntaxOptions.SqliteSyntax)
            {
                // With SQLite syntax, requesters write timestamps as Unix seconds.
                timestampOptions = MonTimestampOptions.UnixSeconds;
            }
            else if (options == MonMutableSyntaxOptions.ExcelSyntax)
            {
                // With Excel syntax, requesters write timestamps as OLE Automation dates.
                timestampOptions = MonTimestampOptions.OleAutomation;
            }
            SetupDatabaseInternal(
                options.StartIdentQuote, options.EndIdentQuote, options.DateTimeFormat, options.LimitFormat, options.LimitLocation,
                timestampOptions
            );
        }

        [DisplayName("Start of Identifier Quote")]
        [Category("Syntax")]
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        public string StartIdentQuote
        {
            get => _startIdentQuote;
            set => _startIdentQuote = value;
        }

        [DisplayName("End of Identifier Quote")]
        [Category("Syntax")]
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        public string EndIdentQuote
        {
            get => _endIdentQuote;
            set => _endIdentQuote = value;
        }

        [DisplayName("Text Quote")]
        [Category("Syntax")]
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        public string TextQuote
        {
            get => _textQuote;
            set => _textQuote = value;
        }

        [DisplayName("Date and Time Format")]
        [Category("Syntax")]
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        public string DateTimeFormat
        {
            get => _dateTimeFormat;
            set => _dateTimeFormat = value;
        }

        [Category("Syntax")]
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        public string LimitClauseFormat
        {
            get => _limitClauseFormat;
            set => _limitClauseFormat = value;
        }

        [DisplayName("Limit Clause Location")]
        [Category("Syntax")]
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        public MonLimitLocation LimitClauseLocation
        {
            get => _limitClauseLocation;
            set => _limitClauseLocation = value;
        }
    }
}
