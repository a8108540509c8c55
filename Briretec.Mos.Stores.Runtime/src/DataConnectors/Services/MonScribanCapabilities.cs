using System;
using Briretec.Mos.Stores.DataConnectors;

namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
    /// <summary>
    /// Controls how the data source supports parametrized queries.
    /// </summary>
    public class MonScribanCapabilities
    {
        /// <summary>
        /// Wraps the connector capabilities so templates see a read-only view.
        /// </summary>
        private readonly MonConnectorCapabilities _caps;

        public MonScribanCapabilities(MonConnectorCapabilities caps)
        {
            // Null is rejected up front so every property below can read the wrapped capabilities
            // without checks.
            if (caps is null)
            {
                throw new ArgumentNullException(nameof(caps));
            }

            _caps = caps;
        }

        /// <summary>
        /// If you are going to use array in query parameter, is it supported by the connector.
        /// ex: Oracle does not accept array for IN() operator
        /// </summary>
        public bool IsArraySupported => _caps.IsArraySupported;


        /// <summary>
        /// If we can render array, we can create an array directly in our query,
        /// otherwise an array needs to be handled as one query parameter and a lot of attentions needs.
        /// </summary>
        public bool CanRenderArray => _caps.CanRenderArray;


        /// <summary>
        /// We can use parameter.
        /// </summary>
        public bool CanBeParametrized => _caps.CanBeParametrized;


        /// <summary>
        /// Is the command's format with name parameter.
        /// </summary>
        public bool UseNamedParameter => _caps.UseNamedParameter;


        /// <summary>
        /// <see cref="MonConnectorCapabilities.ParameterPrefix"/>
        /// </summary>
        public string ParameterPrefix => _caps.ParameterPrefix;
    }
}
