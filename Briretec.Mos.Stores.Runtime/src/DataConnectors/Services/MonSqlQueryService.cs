/*
 * Option objects carry what a query render needs. That covers the operation name that keys the
 * query cache, the timestamp zone and display syntax, the column and group sets, and the SQL table
 * or REST request details. MonQueryOptionsBase and MonColumnarQueryOptions reject null for their
 * required inputs in the constructor. The SQL and REST subclasses add fields that are stored as
 * given. The query service accepts only the SQL and REST kinds and builds a different entry for
 * each.
 */
using System;
using System.Collections.Generic;
using Briretec.Mos.Core.Common;
using Briretec.Mos.Stores.DataConnectors;
using Briretec.Mos.Stores.DataConnectors.Addresses;

namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
    /// <summary>
    /// Table location and row limit for a SQL render. Database and Schema may be null, and Table
    /// and Limit are stored without checks, so a zero or negative limit passes through unchanged.
    /// </summary>
    public class MonSqlQueryOptions : MonColumnarQueryOptions
    {
        public MonSqlQueryOptions(
            string operation,
            MonTemplateColumnCollection columns,
            IEnumerable<MonTemplateColumn> keyColumns,
            IEnumerable<MonTemplateColumn> fieldColumns,
            MonTemplateGroupCollection groupCollection,
            int limit,
            string? database,
            string? schema,
            string table,
            MonSortOrder sortOrder,
            TimeZoneInfo timestampTimeZone,
            IMonExpressionDisplayOptions syntax,
            MonTimestampOptions timestampOptions)
            : base(
                operation,
                columns,
                keyColumns,
                fieldColumns,
                groupCollection,
                timestampTimeZone,
                syntax,
                timestampOptions)
        {
            Limit = limit;
            Database = database;
            Schema = schema;
            Table = table;
            SortOrder = sortOrder;
        }

        public int Limit { get; }

        public string? Database { get; }

        public string? Schema { get; }

        public string Table { get; }

        public MonSortOrder SortOrder { get; }
    }
}
namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
    /// <summary>
    /// Operation, time zone and syntax throw ArgumentNullException when null, while the timestamp
    /// options are stored unchecked. Operation is also half of the query cache key, so two renders
    /// with the same origin and operation name share one cached entry.
    /// </summary>
    public abstract class MonQueryOptionsBase
    {
        protected MonQueryOptionsBase(string operation,
            TimeZoneInfo timestampTimeZone,
            IMonExpressionDisplayOptions syntax,
            MonTimestampOptions timestampOptions)
        {
            Operation = operation ?? throw new ArgumentNullException(nameof(operation));
            TimestampTimeZone = timestampTimeZone ?? throw new ArgumentNullException(nameof(timestampTimeZone));
            Syntax = syntax ?? throw new ArgumentNullException(nameof(syntax));
            TimestampOptions = timestampOptions;
        }

        public string Operation { get; }

        public IMonExpressionDisplayOptions Syntax { get; }

        public MonTimestampOptions TimestampOptions { get; }

        public TimeZoneInfo TimestampTimeZone { get; }

    }
}
namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
    /// <summary>
    /// Adds the full column set, the key and field column subsets and the groups, each required.
    /// Groups.IsAligned is the value the query service reports in ColumnarQueryUpdated.
    /// </summary>
    public class MonColumnarQueryOptions : MonQueryOptionsBase
    {
        public MonColumnarQueryOptions(string operation,
            MonTemplateColumnCollection columns,
            IEnumerable<MonTemplateColumn> keyColumns,
            IEnumerable<MonTemplateColumn> fieldColumns,
            MonTemplateGroupCollection groupCollection,
            TimeZoneInfo timestampTimeZone,
            IMonExpressionDisplayOptions syntax,
            MonTimestampOptions timestampOptions)
            :
            base(
                operation,
                timestampTimeZone,
                syntax,
                timestampOptions)
        {
            Columns = columns ?? throw new ArgumentNullException(nameof(columns));
            // The key and field sequences are kept as the caller passed them, so a lazy sequence
            // is evaluated again each time it is enumerated.
            KeyColumns = keyColumns ?? throw new ArgumentNullException(nameof(keyColumns));
            FieldColumns = fieldColumns ?? throw new ArgumentNullException(nameof(fieldColumns));
            Groups = groupCollection ?? throw new ArgumentNullException(nameof(groupCollection));
        }

        public MonTemplateColumnCollection Columns { get; }

        public IEnumerable<MonTemplateColumn> KeyColumns { get; }

        public IEnumerable<MonTemplateColumn> FieldColumns { get; }

        public MonTemplateGroupCollection Groups { get; }
    }
}
namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
    /// <summary>
    /// Describes one REST request through its origin, endpoint and method, plus headers and query
    /// parameters. Each header carries an isContent flag beside its name and value. Origin and
    /// endpoint are stored without checks.
    /// </summary>
    public class MonRestRequestOptions : MonColumnarQueryOptions
    {
        public MonRestRequestOptions(
            string operation,
            MonTemplateColumnCollection columns,
            IEnumerable<MonTemplateColumn> keyColumns,
            IEnumerable<MonTemplateColumn> fieldColumns,
            MonTemplateGroupCollection groupCollection,
            TimeZoneInfo timestampTimeZone,
            IMonExpressionDisplayOptions syntax,
            MonTimestampOptions timestampOptions,
            string urlOrigin,
            string endpoint,
            MonRestRequestMethod httpMethod,
            IEnumerable<(string name, string value, bool isContent)>? headers,
            IEnumerable<(string name, string value)>? queryParameters)
            : base(
                operation,
                columns,
                keyColumns,
                fieldColumns,
                groupCollection,
                timestampTimeZone,
                syntax,
                timestampOptions)
        {
            UrlOrigin = urlOrigin;
            Endpoint = endpoint;
            HttpMethod =  httpMethod;
            // Null header or parameter lists become empty arrays, so readers can enumerate them
            // without a null check.
            Headers = headers ?? Array.Empty<(string name, string value, bool isContent)>();
            QueryParameters = queryParameters ?? Array.Empty<(string, string)>();
        }

        public string UrlOrigin { get; }
        public string Endpoint { get; }
        public MonRestRequestMethod HttpMethod { get; }
        public IEnumerable<(string name, string value, bool isContent)> Headers { get; }
        public IEnumerable<(string name, string value)> QueryParameters { get; }
    }
}
