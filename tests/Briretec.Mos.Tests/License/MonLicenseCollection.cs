using Xunit;

namespace Briretec.Mos.Tests.License
{
    /// <summary>
    /// The license tests run one after another: the running license manager is one per process.
    /// </summary>
    [CollectionDefinition(Name)]
    public class MonLicenseCollection
    {
        public const string Name = "License";
    }
}
