using Xunit;

namespace Briretec.Mos.Tests.Server
{
    /// <summary>
    /// The server tests run one after another and alone: one server runs per machine (its global
    /// mutex), and its OPC UA server takes the port of the default data.
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class MonServerCollection
    {
        public const string Name = "Server";
    }
}
