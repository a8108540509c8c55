// Plain in-process stand-in for the OPC UA stack: the description of an application.
namespace Opc.Ua
{
    public class ApplicationDescription
    {
        public string ApplicationUri { get; set; }

        public string ProductUri { get; set; }

        public LocalizedText ApplicationName { get; set; }

        public ApplicationType ApplicationType { get; set; }

        public StringCollection DiscoveryUrls { get; set; } = new StringCollection();
    }
}
