namespace Workflow.Orders.Issues
{
    using System.Reflection;
    using Workflow.IssueSystem;

    /// <summary>
    /// An issue found while an order was processed; the issues of one product are grouped
    /// together.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public abstract class OrderProcessingIssue : Issue
    {
        protected OrderProcessingIssue(string productId, string sourceFile)
        {
            this.ProductId = productId;
            this.SourceFile = sourceFile;
        }

        public string ProductId
        {
            get;
        }

        public string SourceFile
        {
            get;
        }

        public override string GroupKey => this.ProductId;
    }
}
