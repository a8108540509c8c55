// Stand-in for Standard.Licensing (not served here): a failed license check and how to resolve it.
namespace Standard.Licensing.Validation
{
    public class GeneralValidationFailure : IValidationFailure
    {
        public GeneralValidationFailure(string message, string howToResolve)
        {
            Message = message;
            HowToResolve = howToResolve;
        }

        public string Message { get; }

        public string HowToResolve { get; }
    }
}
