/*
 * Describes an order line whose nest cannot be found. The issue keeps the product id, source file,
 * material name, nest name and nest id, and compares equal by all five. The event args carry only
 * the source file and nest id. Orders.GetNestMissingIssue uses those two values to find the first
 * matching issue in a report.
 */
namespace Workflow.Orders.Issues
{
    using System;
    using System.Reflection;
    using Workflow.Properties;
    using Quaneren.Core;

    /// <summary>
    /// Carries the source file and nest id of an order that names a nest that cannot be found.
    /// </summary>
    public class NestMissingIssueEventArgs : EventArgs
    {
        public NestMissingIssueEventArgs(string sourceFile, Guid nestId)
        {
            this.SourceFile = sourceFile;
            this.NestId = nestId;
        }

        public string SourceFile
        {
            get;
        }

        /// <summary>
        /// Together with SourceFile, this is the key that Orders.GetNestMissingIssue matches on;
        /// material and nest names play no part in that lookup.
        /// </summary>
        public Guid NestId
        {
            get;
        }
    }

    [Obfuscation(Exclude = true)]
    public class NestMissingIssue : OrderProcessingIssue
    {
        public NestMissingIssue(string productId, string sourceFile, string materialName, string nestName, Guid nestId) : base(productId, sourceFile)
        {
            this.MaterialName = materialName;
            this.NestName = nestName;
            this.NestId = nestId;
        }

        public string MaterialName
        {
            get;
        }

        public string NestName
        {
            get;
        }

        public Guid NestId
        {
            get;
        }

        /// <summary>
        /// The message is a fixed resource string, unlike FileMissingIssue, which formats its
        /// source file into the text.
        /// </summary>
        public override string IssueMessage => Resources.NestMissingIssueMessage;

        public override int GetHashCode()
        {
            // The hash uses the same five fields that Equals compares, so two issues that are
            // equal always hash alike.
            return this.ProductId.GetHashCode() ^ this.MaterialName.GetHashCode() ^ this.NestName.GetHashCode() ^ this.NestId.GetHashCode() ^ this.SourceFile.GetHashCode();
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

            // Anything that is not a NestMissingIssue is unequal. Otherwise all five fields must
            // match, and the strings are compared with ordinal ==.
            return(!(obj is NestMissingIssue issue)) ? false : (issue.ProductId == this.ProductId && issue.SourceFile == this.SourceFile && issue.MaterialName == this.MaterialName && issue.NestName == this.NestName && issue.NestId == this.NestId);
        }
    }
}
