/*
 * Describes an order-processing issue for a missing pattern, identified by product, source file,
 * material name, pattern name and pattern id, with its message text taken from resources. The
 * event-args class carries only the source file and pattern id. Equals and GetHashCode both use
 * all five identifying values, so equal issues hash alike and hash-based collections treat them as
 * one.
 */
namespace Workflow.Orders.Issues
{
    using System;
    using System.Reflection;
    using Workflow.Properties;
    using Quaneren.Core;

    public class PatternMissingIssueEventArgs : EventArgs
    {
        public PatternMissingIssueEventArgs(string sourceFile, Guid patternId)
        {
            this.SourceFile = sourceFile;
            this.PatternId = patternId;
        }

        public string SourceFile
        {
            get;
        }

        public Guid PatternId
        {
            get;
        }
    }

    [Obfuscation(Exclude = true)]
    public class PatternMissingIssue : OrderProcessingIssue
    {
        public PatternMissingIssue(string productId, string sourceFile, string materialName, string patternName, Guid patternId) : base(productId, sourceFile)
        {
            this.MaterialName = materialName;
            this.PatternName = patternName;
            this.PatternId = patternId;
        }

        public string MaterialName
        {
            get;
        }

        public string PatternName
        {
            get;
        }

        public Guid PatternId
        {
            get;
        }

        public override string IssueMessage => Resources.PatternMissingIssueMessage;

        public override int GetHashCode()
        {
            // Each string must be non-null here. XOR ignores order, so swapping MaterialName and
            // PatternName gives the same hash, and Equals then tells those two issues apart.
            return this.ProductId.GetHashCode() ^ this.MaterialName.GetHashCode() ^ this.PatternName.GetHashCode() ^ this.PatternId.GetHashCode() ^ this.SourceFile.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if(obj == null)
            {
                return false;
            }

            if(obj.References(this))
            {
                return true;
            }

            // String == compares by ordinal value, so names differing only in case count as
            // different issues.
            return(!(obj is PatternMissingIssue issue)) ? false : (issue.ProductId == this.ProductId && issue.SourceFile == this.SourceFile && issue.MaterialName == this.MaterialName && issue.PatternName == this.PatternName && issue.PatternId == this.PatternId);
        }
    }
}
