using System;
using System.Collections.Generic;
using Briretec.Mos.Core.Common;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Stores.DataConnectors;
using Briretec.Mos.Stores.DataConnectors.Addresses;
using Briretec.Mos.Stores.Runtime.Properties;

namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
    /// <summary>
    /// Implements functionality Scriban context for an STL template.
    /// </summary>
    public class MonSqlScribanContext : MonAbstractColumnarScribanContext
    {
        /// <summary>
        /// Chosen once in the constructor from the connector capabilities, so the named or
        /// positional strategy is fixed for the lifetime of this context.
        /// </summary>
        private readonly IMonScribanSqlParameters _params;


        /// <summary>
        /// Returns SQL query parameters.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<MonScribanSqlParameter> GetParameters()
        {
            return _params.Items;
        }


        /// <summary>
        /// Clears all stored SQL parameters.
        /// </summary>
        public void ResetSqlParameters()
        {
            _params.Reset();
        }


        /// <summary>
        /// Limit of requested rows.
        /// </summary>
        public int Limit { get; set; }


        /// <summary>
        /// Database name.
        /// </summary>
        public string DatabaseName { get; set; }


        /// <summary>
        /// Schema name.
        /// </summary>
        public string SchemaName { get; set; }


        /// <summary>
        /// Table name.
        /// </summary>
        public string TableName { get; set; }


        /// <summary>
        /// Sort order to be applied on query.
        /// </summary>
        public MonSortOrder SortOrder { get; set; }


        /// <summary>
        /// Inserted mode.
        /// </summary>
        /// <remarks>This is required for PostgreSQL.</remarks>
        public MonInsertMode? InsertMode { get; set; }


        /// <summary>
        /// Initializes script context for STL translator.
        /// </summary>
        public MonSqlScribanContext(IMonAbstractRequesterPrototype prototype, MonSqlQueryOptions options, IMonConnectorObtainService dsos, IMonParameterConverterService pcs)
          : base(prototype, options, dsos, pcs)
        {
            Limit = options.Limit;
            DatabaseName = options.Database;
            SchemaName = options.Schema;
            TableName = options.Table;
            SortOrder = options.SortOrder;

            // Capabilities are looked up by connector type here, not taken from the options, so
            // the parameter strategy follows the data source.
            var caps = MonConnectorCapabilities.Find(prototype.ConnectorType);
            // Named connectors collapse repeated identifiers into one parameter; positional
            // connectors keep every call as its own entry, in call order.
            _params = caps.UseNamedParameter ? (IMonScribanSqlParameters) new MonNamedParameters() : new MonUnnamedParameters();
        }


        /// <summary>
        /// Adds SQL parameter.
        /// </summary>
        /// <param name="ident">Identification string of the parameter.</param>
        /// <param name="value">Value of the parameter.</param>
        /// <param name="qualifier">Column qualifier.</param>
        /// <param name="isTimestamp">Is the column timestamp?</param>
        /// <param name="context">Template parsing context being injected.</param>
        /// <returns>Returns the added parameter object.</returns>
        public override MonScribanSqlParameter AddOrUpdateParameter(string ident, object value, MonConnectorAddressQualifier? qualifier, bool isTimestamp, MonScribanContextBase context)
        {
            // The capabilities checked here belong to the passed context, not to this instance, so
            // a caller can validate against another data source.
            if (!context.Caps.CanBeParametrized)
            {
                throw new NotSupportedException(Resources.Error_DataSourceNotSupportParamQuery);
            }

            // A null value passes this check because the null-conditional yields null, not true.
            if (!context.Caps.IsArraySupported && value?.GetType().IsArray == true)
            {
                throw new ArgumentException(Resources.Error_ArraysNotSupported);
            }

            var sqlParam = new MonScribanSqlParameter(ident);
            // The returned parameter may be an existing instance with the same identity, so the
            // value below overwrites whatever an earlier call stored.
            sqlParam = _params.AddOrUpdate(sqlParam);

            // Without a converter the raw template value is stored unchanged; with one, timestamps
            // and ordinary values take separate conversion paths.
            if (_pcs is not null)
            {
                if (isTimestamp)
                {
                    sqlParam.Value = _pcs.TimestampToParameter(value, ConnectorType);
                }
                else
                {
                    sqlParam.Value = _pcs.ValueToParameter(value, ConnectorType, qualifier);
                }
            }
            else
            {
                sqlParam.Value = value;
            }


            return sqlParam;
        }


        /// <summary>
        /// Abstracts the two storage strategies so the context does not branch on the parameter
        /// style.
        /// </summary>
        private interface IMonScribanSqlParameters
        {
            void Reset();
            MonScribanSqlParameter AddOrUpdate(MonScribanSqlParameter sqlParameter);
            IEnumerable<MonScribanSqlParameter> Items { get; }
        }


        private class MonNamedParameters : IMonScribanSqlParameters
        {
            private readonly MonCountingHashSet<MonScribanSqlParameter> _paramSet = new();


            public void Reset()
            {
                _paramSet.Clear();
            }


            public MonScribanSqlParameter AddOrUpdate(MonScribanSqlParameter sqlParameter)
            {
                if (sqlParameter is null)
                {
                    throw new ArgumentNullException(nameof(sqlParameter));
                }

                // Adding an equal parameter again only raises its count and returns the stored
                // instance, so each name appears once in Items.
                var (param, _) = _paramSet.AddOrIncrement(sqlParameter);
                return param;
            }


            public IEnumerable<MonScribanSqlParameter> Items => _paramSet.Keys;
        }


        /// <summary>
        /// This class is for the connectors that don't support (or need) named query parameters.
        /// </summary>
        private class MonUnnamedParameters : IMonScribanSqlParameters
        {
            private readonly List<MonScribanSqlParameter> _paramList = new();


            public void Reset()
            {
                _paramList.Clear();
            }


            public MonScribanSqlParameter AddOrUpdate(MonScribanSqlParameter sqlParameter)
            {
                if (sqlParameter is null)
                {
                    throw new ArgumentNullException(nameof(sqlParameter));
                }

                // No deduplication: positional placeholders need one value per occurrence, so the
                // same identifier added twice yields two entries.
                _paramList.Add(sqlParameter);
                return sqlParameter;
            }


            public IEnumerable<MonScribanSqlParameter> Items => _paramList;
        }
    }
}
