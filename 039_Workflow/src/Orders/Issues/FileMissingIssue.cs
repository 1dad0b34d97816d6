namespace Workflow.Orders.Issues
{
    using System.Reflection;
    using Workflow.Properties;

    /// <summary>
    /// An order names a product whose project file cannot be found.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class FileMissingIssue : OrderProcessingIssue
    {
        public FileMissingIssue(string productId, string sourceFile) : base(productId, sourceFile)
        {
        }

        public override string IssueMessage => string.Format(Resources.FileMissingIssueMessage, this.SourceFile);
    }
}
