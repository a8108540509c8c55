/*
 * Describes what each connector type can do. Each concrete subclass reports the parameter syntax,
 * supported column types, timestamp options and insert modes for one MonConnectorType, and Find
 * hands out one shared instance per type. A static constructor scans this assembly once to map
 * each connector type to the concrete requester classes that implement its interface.
 * ChildDeviceTypes exposes that mapping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Briretec.Mos.Core.Runtime.History;
using Briretec.Mos.Stores.DataConnectors.Addresses;

namespace Briretec.Mos.Stores.DataConnectors
{
    public abstract class MonConnectorCapabilities
    {
        
        /// <summary>
        /// Filled once by the static constructor. Keys are the four connector types, and values are
        /// the concrete classes that implement each type's requester interface.
        /// </summary>
        private static readonly Dictionary<MonConnectorType, Type[]> DescendantTypes;
        /// <summary>
        /// These shared singletons are returned by Find. They are built during this class's static
        /// initialization, before ValueTypes below is assigned.
        /// </summary>
        private static readonly MonPostgresCapability Postgres = new MonPostgresCapability();
        private static readonly MonInflux2XCapabilities Influx2X = new MonInflux2XCapabilities();
        private static readonly MonOdbcCapabilities Odbc = new MonOdbcCapabilities();
        private static readonly MonRestCapability Rest = new MonRestCapability();

        /// <summary>
        /// Holds every declared MonExpressionValueType value. Postgres reads it through an
        /// expression-bodied getter, so its instance, though constructed earlier, sees the filled
        /// array rather than null.
        /// </summary>
        public static readonly MonExpressionValueType[] ValueTypes = ((MonExpressionValueType[]) Enum.GetValues(typeof(MonExpressionValueType)));

        static MonConnectorCapabilities()
        {
            DescendantTypes = new Dictionary<MonConnectorType, Type[]>();
            var pairs = new[]
            {
                (MonConnectorType.Postgres, typeof(IMonPostgresRequester)),
                (MonConnectorType.Influx2X, typeof(IMonInflux2XRequester)),
                (MonConnectorType.Odbc, typeof(IMonOdbcRequester)),
                (MonConnectorType.Rest, typeof(IMonRestRequester)),
            };

            foreach (var pair in pairs)
            {
                // Keeps only non-abstract classes assignable to the interface, so abstract
                // requester bases are left out. A class implementing two requester interfaces
                // would be listed under both keys.
                var types = typeof(MonConnectorCapabilities).Assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract && pair.Item2.IsAssignableFrom(t)).ToArray();
                DescendantTypes.Add(pair.Item1, types);

            }
        }

        /// <summary>
        /// Returns the shared instance, so every caller receives the same object. Any value outside
        /// the four handled cases throws.
        /// </summary>
        public static MonConnectorCapabilities Find(MonConnectorType connectorType)
        {
            switch (connectorType)
            {
                case MonConnectorType.Postgres:
                    return Postgres;
                case MonConnectorType.Influx2X:
                    return Influx2X;
                case MonConnectorType.Odbc:
                    return Odbc;
                case MonConnectorType.Rest:
                    return Rest;
                default:
                    throw new ArgumentOutOfRangeException(nameof(connectorType), connectorType, null);
            }
        }

        /// <summary>
        /// Looks up the subclass's ConnectorType. Each of the four types handled by Find has a key,
        /// so those types resolve without a missing-key exception.
        /// </summary>
        public Type[] ChildDeviceTypes => DescendantTypes[this.ConnectorType];


        /// <summary>
        /// This is the default for subclasses that do not override it. Neither the Postgres nor the
        /// Influx subclass overrides it.
        /// </summary>
        public virtual MonConnectorAddressType[] SupportedAddressTypes { get; } = new[] {MonConnectorAddressType.Columnar, MonConnectorAddressType.Variable};
        public abstract bool IsArraySupported { get; }
        
        public abstract bool CanRenderArray { get; }
        public abstract bool CanBeParametrized { get; }
        public abstract bool UseNamedParameter { get; }

        public abstract bool HasSchema { get; }

        public abstract int MaxParameterCount { get; }

        public abstract string ParameterPrefix { get; }
        public abstract string ShortName { get; }
        public abstract string DefaultQueryText { get; }
        public abstract MonConnectorType ConnectorType { get; }
        public abstract MonExpressionValueType[] SupportedColumnTypes { get; }
        public abstract MonTimestampOptions[] AllowedTimestampOptions { get; }
        public abstract MonConnectorAddressQualifier[] AllowedAddressQualifiers { get; }
        public abstract MonInsertMode[] SupportedInsertModes { get; }
        public abstract MonHistorianCapabilities Historian { get; }
    }
}
