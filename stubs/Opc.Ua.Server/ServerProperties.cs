// Plain in-process stand-in for the OPC UA server library: the product information a server reports.
using System;

namespace Opc.Ua.Server
{
    public class ServerProperties
    {
        public string ManufacturerName { get; set; }

        public string ProductName { get; set; }

        public string ProductUri { get; set; }

        public string SoftwareVersion { get; set; }

        public string BuildNumber { get; set; }

        public DateTime BuildDate { get; set; }
    }
}
