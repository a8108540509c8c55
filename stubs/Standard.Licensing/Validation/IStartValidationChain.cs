// Stand-in for Standard.Licensing (not served here): the start of a chain of license checks.
namespace Standard.Licensing.Validation
{
    /// <summary>
    /// A chain of checks that has no check yet; the extension methods add them.
    /// </summary>
    public interface IStartValidationChain
    {
    }
}
