using System;

namespace Briretec.Mos.Core.Assembler
{
    /// <summary>
    /// Shows the summary of another contract (the dependency) where the given summaries of the
    /// marked contract are shown.
    /// </summary>
    [AttributeUsage(AttributeTargets.Interface | AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class VisibleSummaryDependencyAttribute : Attribute
    {
        public VisibleSummaryDependencyAttribute(int summaries, Type dependency)
        {
            Summaries = (VisibleObjectSummaries) summaries;
            Dependency = dependency;
        }

        public VisibleObjectSummaries Summaries { get; }

        public Type Dependency { get; }
    }
}
