// Plain in-process stand-in for the OPC UA stack: a plain system context.
namespace Opc.Ua
{
    public class SystemContext : ISystemContext
    {
        private IUserIdentity _userIdentity;

        public virtual IUserIdentity UserIdentity
        {
            get => _userIdentity;
            set => _userIdentity = value;
        }

        public NamespaceTable NamespaceUris { get; set; }
    }
}
