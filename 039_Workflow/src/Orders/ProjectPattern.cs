/*
 * Pairs a pattern with the relative path of its project file, and the pair is never changed after
 * construction; WithPattern returns a new pair that keeps the same file name.
 */
using System.Diagnostics;
using Quaneren.Core;
using Workflow.Data.Product;

namespace Workflow.Orders
{
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class ProjectPattern
    {
        public Pattern Pattern { get; }
        public string ProjectFileName { get; }

        public ProjectPattern(Pattern pattern, WorkflowProjectFile projectFile) : this(pattern, projectFile.RelativePath)
        {
        }

        /// <summary>
        /// Private, so that WithPattern can reuse the stored path string without needing a
        /// WorkflowProjectFile.
        /// </summary>
        private ProjectPattern(Pattern pattern, string projectFileName)
        {
            Pattern = pattern;
            ProjectFileName = projectFileName;
        }

        public ProjectPattern WithPattern(Pattern pattern)
        {
            return new ProjectPattern(pattern, ProjectFileName);
        }
    }
}
