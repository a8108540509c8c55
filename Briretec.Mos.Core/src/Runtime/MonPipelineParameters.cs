/*
 * Holds the progress reporter for a pipeline, stored as given with no null check.
 */
namespace Briretec.Mos.Core.Runtime
{
    public class MonPipelineParameters
    {
        public MonPipelineParameters(MonProgressReporter reporter)
        {
            Reporter = reporter;
        }

        public MonProgressReporter Reporter { get; }
    }
}
