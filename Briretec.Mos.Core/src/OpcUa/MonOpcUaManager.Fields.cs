using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.OpcUa.Runtime;
using Briretec.Mos.Core.Security;

namespace Briretec.Mos.Core.OpcUa
{
    /// <summary>
    /// OPCUAManager public object
    /// </summary>
    public sealed partial class MonOpcUaManager : MonManagerBase<IMonRuntimeOpcUaManager, MonOpcUaManagerPrototype>, IMonX509CertificateOwner
    {
        /// <summary>
        /// Gets or sets the maximum sessions count.
        /// </summary>
        /// <value>The maximum sessions count.</value>
        [MonAspectSettings(RelatedProperties = new[] { nameof(MaxSessionCount) })]
        private int _maxSessionCount;

        /// <summary>
        /// Gets or sets the channel lifetime.
        /// </summary>
        /// <value>The channel lifetime.</value>
        [MonAspectSettings(RelatedProperties = new[] { nameof(ChannelLifetime) })]
        private int _channelLifetime;

        /// <summary>
        /// Gets or sets the operation timeout.
        /// </summary>
        /// <value>The operation timeout.</value>
        [MonAspectSettings(RelatedProperties = new[] { nameof(OperationTimeout) })]
        private int _operationTimeout;

        /// <summary>
        /// Gets or sets the maximum length of the string.
        /// </summary>
        /// <value>The maximum length of the string.</value>
        [MonAspectSettings(RelatedProperties = new[] { nameof(MaxStringLength) })]
        private int _maxStringLength;

        /// <summary>
        /// Gets or sets the maximum length of the byte string.
        /// </summary>
        /// <value>The maximum length of the byte string.</value>
        [MonAspectSettings(RelatedProperties = new[] { nameof(MaxByteStringLength) })]
        private int _maxByteStringLength;

        /// <summary>
        /// Gets or sets the length of the maximum array.
        /// </summary>
        /// <value>The length of the maximum array.</value>
        [MonAspectSettings(RelatedProperties = new[] { nameof(MaxArrayLength) })]
        private int _maxArrayLength;

        /// <summary>
        /// Gets or sets the size of the maximum message.
        /// </summary>
        /// <value>The size of the maximum message.</value>
        [MonAspectSettings(RelatedProperties = new[] { nameof(MaxMessageSize) })]
        private int _maxMessageSize;

        /// <summary>
        /// Gets or sets the size of the maximum buffer.
        /// </summary>
        /// <value>The size of the maximum buffer.</value>
        [MonAspectSettings(RelatedProperties = new[] { nameof(MaxBufferSize) })]
        private int _maxBufferSize;

        /// <summary>
        /// Gets or sets the security token lifetime.
        /// </summary>
        /// <value>The security token lifetime.</value>
        [MonAspectSettings(RelatedProperties = new[] { nameof(SecurityTokenLifetime) })]
        private int _securityTokenLifetime;

        /// <summary>
        /// Gets or sets the tcp endpoint baseUrl.
        /// </summary>
        /// <value>The tcp endpoint.</value>
        [MonAspectSettings(RelatedProperties = new[] { nameof(TcpEndpointUrl) })]
        private string _tcpEndpointUrl;

        /// <summary>
        /// Gets or sets the server certificate.
        /// </summary>
        /// <value>The server certificate.</value>
        [MonAspectSettings(RelatedProperties = new[] { nameof(ServerCertificate) })]
        private MonX509Bundle _serverCertificate;

        /// <summary>
        /// Gets or sets server objects access mode.
        /// </summary>
        /// <value>The server objects access mode.</value>
        [MonAspectSettings(RelatedProperties = new[] { nameof(ServerObjectsAccessMode) })]
        private MonServerObjectsAccessMode _serverObjectsAccessMode;

        /// <summary>
        /// Gets or sets a value indicating whether allow anonymous server objects access.
        /// </summary>
        /// <value><c>true</c> if allow anonymous server objects access; otherwise, <c>false</c>.</value>
        [MonAspectSettings(RelatedProperties = new[] { nameof(AllowAnonymousServerObjectsAccess) })]
        private bool _allowAnonymousServerObjectsAccess;

        /// <summary>
        /// Gets or sets a value indicating whether browse tag properties.
        /// </summary>
        /// <value><c>true</c> if browse tag properties; otherwise, <c>false</c>.</value>
        [MonAspectSettings(RelatedProperties = new[] { nameof(BrowseTagProperties) })]
        private bool _browseTagProperties;
    }
}
