/*
 * Holds an optional progress reporter for a commit; Default is one shared instance whose reporter
 * is null.
 */
namespace Briretec.Mos.Core.Transactions {
    public class MonCommitChangesParameters {
        public MonCommitChangesParameters(MonProgressReporter reporter) {
            Reporter = reporter;
        }

        public MonProgressReporter Reporter { get; }

        public static readonly MonCommitChangesParameters Default = new MonCommitChangesParameters(reporter: null);
    }
}
