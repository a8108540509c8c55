using System;

namespace Briretec.Mos.Core.Assembler
{
    /// <summary>
    /// Names where the summary of the settings of a contract is shown.
    /// </summary>
    [AttributeUsage(AttributeTargets.Interface | AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class VisibleSummariesAttribute : Attribute
    {
        public VisibleSummariesAttribute(VisibleObjectSummaries summaries)
        {
            Summaries = summaries;
        }

        public VisibleObjectSummaries Summaries { get; }
    }
}
