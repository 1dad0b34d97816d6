using System.Threading;
using Workflow.IssueSystem;

namespace Workflow.Orders.Interfaces
{
    /// <summary>
    /// The running processing of orders: its cancellation, its progress and the issues it finds.
    /// </summary>
    public interface IOrderProcessing
    {
        CancellationTokenSource CancellationTokenSource { get; }

        int ProcessedProducts { get; set; }

        IssueCollection ProcessingIssues { get; }
    }
}
