// Stand-in for Standard.Licensing (not served here): one failed check of a license.
namespace Standard.Licensing.Validation
{
    public interface IValidationFailure
    {
        string Message { get; }

        string HowToResolve { get; }
    }
}
